namespace NORDATIX.Program.Models.Users
{
    internal class UserAData
    {
        public string Ip { get; set; }
    }
}
