using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
	/// <summary>
	/// Root element is &lt;Book&gt;. Version is read from an attribute, the other properties from
	/// child elements.
	/// </summary>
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

	public class BookPageInfo
	{
		public int PageNo { get; set; }
		public string PageImage { get; set; }
		/// <summary>
		/// Kept out of the XML, so it is null after loading until set.
		/// </summary>
		[XmlIgnore]
		public ImageSource PageImageSource { get; set; }

		/// <summary>
		/// Starts empty, so a page without paragraphs is not null.
		/// </summary>
		public List<Paragraph> ParagraphsList { get; set; } = new List<Paragraph>();
	}

	public partial class Paragraph : ObservableObject
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public string Translation { get; set; }
		public string AudioName { get; set; }

		/// <summary>
		/// Selection is view state and is kept out of the XML.
		/// </summary>
		[ObservableProperty]
		[property: XmlIgnore]
		bool isSelected;
	}

	public partial class SelectableItem : ObservableObject
	{
		public int Id { get; set; }

		[ObservableProperty]
		string label;

		[ObservableProperty]
		string data;

		[ObservableProperty]
		bool isSelected;
	}
}
