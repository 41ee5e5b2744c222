/*
 * Describes a tree view item that raises change notifications and exposes its value and display
 * paths, its expansion, selection and parent flags, and its children or hierarchy.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace FControls
{
	public interface ITreeViewItemModel : INotifyPropertyChanged
	{
		string SelectedValuePath { get; }
		string DisplayValuePath { get; }
		bool IsExpanded { get; set; }
		bool IsSelected { get; set; }
		bool IsParent { get; set; }
		IEnumerable<ITreeViewItemModel> GetHierarchy();
		IEnumerable<ITreeViewItemModel> GetChildren();
	}
}
