/*
 * XmlSerializer shape: a Book root with a version attribute, id, name, and a PageList of Page
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
	[XmlRoot("Book")]
	public class ReadingConfig
	{
		[XmlAttribute("version")]
		public double Version { get; set; }
		public int BookId { get; set; }
		public string BookName { get; set; }

		[XmlArray("PageList")]
		[XmlArrayItem("Page", typeof(BookPageInfo))]
		public List<BookPageInfo> PageList { get; set; }

	}
}
