/*
 * Project record: id, title, description and the id of its author.
 */
using System;

namespace NORDATIX.Program.Models.Users
{
	public class UserProject
	{
		public Guid Project_id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public int Author_id { get; set; }
	}
}
