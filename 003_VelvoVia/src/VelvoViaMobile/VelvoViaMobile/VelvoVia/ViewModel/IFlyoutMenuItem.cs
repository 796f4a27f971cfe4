/*
 * A flyout menu entry: its caption, its target page type and its Execute action.
 */
using System;

namespace VelvoVia.ViewModel
{
	public interface IFlyoutMenuItem
	{
		void Execute();
		Type PageType { get; }
		string Caption { get; set; }
	}
}
