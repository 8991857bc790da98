/*
 * One saved widget entry in ws.xml, found by Type and Key. Under XmlSerializer, Type is written as
 * a "type" attribute and the rest as child elements.
 */
using System.Windows;
using System.Xml.Serialization;
using Aura.Comm.ViewModels;
using Aura.Core.Extensions;
using Aura.Core.Models;

namespace Aura.Diagnostic.ViewModels
{
	public class WidgetSetting
	{
		[XmlAttribute("type")]
		public string Type { get; set; }
		public string Parent { get; set; }
		public string Key { get; set; }
		public bool IsVisible { get; set; }
		public int Order { get; set; }
	}
}
