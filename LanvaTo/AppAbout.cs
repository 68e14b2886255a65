/*
 * Shows an about panel whose title text, set once it loads, depends on CommonData.AppMode, and
 * raises CloseEvent so the host can close it when the close button is clicked or touched.
 */
namespace LanvaTo
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using LanvaTo.Classes;
	
	
	/// <summary>
	/// AppAbout.xaml の相互作用ロジック
	/// </summary>
	public partial class AppAbout : UserControl, System.Windows.Markup.IComponentConnector
	{
		
		#region Events
		
		public event System.EventHandler CloseEvent;
		
		#endregion
		
		#region Members
		
		#endregion
		
		#region Constructors
		
		public AppAbout()
		{
			InitializeComponent();
			Loaded += AppAbout_Loaded;
		}
		
		#endregion
		
		#region Event Handlers
		
		private void AppAbout_Loaded(object sender, RoutedEventArgs e)
		{
			// AppMode 0 shows the Emark name and version; any other value shows AP_Name, then "
			// 10-Wm ", then AP_Version.
			if( CommonData.AppMode == 0 ) {
				idName.Text = CommonData.AP_Emark_Name + " " + CommonData.AP_Emark_Version;
			} else {
				idName.Text = CommonData.AP_Name + " 10-Wm " + CommonData.AP_Version;
			}
		}
		private void idBtnClose_Click(object sender, RoutedEventArgs e)
		{
			// Skipped when nobody subscribes; the event args are passed as null.
			if( CloseEvent != null ) {
				CloseEvent(this, null);
			}
		}
		
		private void idBtnClose_TouchClick(object sender, RoutedEventArgs e)
		{
			if( CloseEvent != null ) {
				CloseEvent(this, null);
			}
		}

		#endregion
		
		#region Methods

		#endregion
	}
}
