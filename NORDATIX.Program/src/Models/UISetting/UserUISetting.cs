/*
 * Holds user UI appearance settings: title, font size and weight, link, logo and main grid
 * settings.
 */
namespace NORDATIX.Program.Models.UISetting
{
    public class UserUISetting
    {
        public string? Title { get; set; }
        public double FontSize { get; set; }
        public int FontWeight { get; set; }
        public string? Link { get; set; }
        public string? Logo { get; set; }
        public GridUISet MainGrid { get; set; }
    }
}
