/*
 * Holds a single IP address string for a user.
 */
namespace NORDATIX.Program.Models.Users
{
	internal class UserAData
	{
		public string Ip { get; set; }
	}
}
