/*
 * Holds one map command: its ICommand, title, text colour and optional icon. Title and icon
 * default to empty strings and the colour to black. HasIcon is true only when an icon name is set.
 */
using System.Windows.Input;

using VelvoVia.Model;
using MvvmCross.Platform.UI;

namespace VelvoVia.ViewModel
{
	public class MapMainCommand 
	{
		public ICommand MyCommand { get; set; }

		public string CommandTitle { get; set; }

		public MvxColor CommandTextColor { get; set; }

		public string Icon { get; set; }
		public bool HasIcon{ get { return !string.IsNullOrEmpty (Icon); } }

		public MapMainCommand()
		{
			this.Icon = "";
			this.CommandTitle = "";
			this.CommandTextColor = CommonStyleGuide.BlackColor;
		}
	}
}
