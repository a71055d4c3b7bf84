/*
 * Account record extending the username and password with id, names, balance and licence end date.
 */
using System;

namespace NORDATIX.Program.Models.Users
{
	public class User: UserLP
	{
		public int Id { get; set; }
		public string First_name { get; set; }
		public string Last_name { get; set; }
		public decimal Balance { get; set; }
		public DateTime End_license_date { get; set; }
	}
}
