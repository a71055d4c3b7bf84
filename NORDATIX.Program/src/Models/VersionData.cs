/*
 * Release record read with System.Text.Json, each property mapped to a snake_case key: name,
 * number, text, product type, publish date, download link and file name.
 */
using System;
using System.Text.Json.Serialization;

namespace NORDATIX.Program.Models
{
    internal class VersionData
    {
		[JsonPropertyName("name")]
		public string Name { get; set; }
		[JsonPropertyName("number")]
		public string Number { get; set; }
		[JsonPropertyName("text")]
		public string Text { get; set; }
		[JsonPropertyName("product_type")]
		public string ProductType { get; set; }
		[JsonPropertyName("pub_date")]
		public DateTime PubDate { get; set; }
		[JsonPropertyName("load_link")]
		public string LoadLink { get; set; }
		[JsonPropertyName("file_name")]
		public string FileName { get; set; }
	}
}
