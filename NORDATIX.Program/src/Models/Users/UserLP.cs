/*
 * Username and password pair; User derives from it.
 */
namespace NORDATIX.Program.Models.Users
{
	public class UserLP
	{
		public string Username { get; set; }
		public string Password { get; set; }
	}
}
