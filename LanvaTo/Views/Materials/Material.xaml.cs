/*
 * Binds the list to CDataProvider.GetMaterialList and turns a tap on a book into the bubbling
 * SelectMaterial routed event carrying its CMaterialInfo, so an ancestor, not this control, opens
 * the book; the close button only raises the plain CloseEvent.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;

namespace LanvaTo.Views.Materials
{
    /// <summary>
    /// Material.xaml: the class's textbooks with their covers; a tap opens the book's files.
    /// </summary>
    public partial class Material : UserControl
    {
        public event EventHandler CloseEvent;

        public Material()
        {
            InitializeComponent();

            idMaterialList.ItemsSource = CDataProvider.GetMaterialList();
        }

        #region 事件支持
        /// <summary>
        /// Bubble routing lets any ancestor element handle SelectMaterial; its handlers receive the
        /// material inside a CustomRoutedEventArgs.
        /// </summary>
        public static readonly RoutedEvent SelectMaterialRoutedEvent = EventManager.RegisterRoutedEvent(
           "SelectMaterial", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<CMaterialInfo>), typeof(Material));

        [Description("Select Material")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<CMaterialInfo> SelectMaterialEvent
        {
            add
            {
                AddHandler(SelectMaterialRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectMaterialRoutedEvent, value);
            }
        }
        protected virtual void OnSelectMaterial(CMaterialInfo param)
        {
            RaiseEvent(new CustomRoutedEventArgs<CMaterialInfo>(SelectMaterialRoutedEvent, param));
        }
        #endregion

        private void idMaterialList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CMaterialInfo mat = idMaterialList.SelectedItem as CMaterialInfo;
            // Also reached when the step below clears the selection: that re-enters this handler
            // with nothing selected, and it returns here.
            if (mat == null)
                return;
            // The selection is cleared so the same book can be opened again after its detail closes.
            idMaterialList.SelectedItem = null;
            OnSelectMaterial(mat);
        }

        /// <summary>
        /// CloseEvent is a plain CLR event: only direct subscribers hear it, and it does not route
        /// through the tree.
        /// </summary>
        private void idBtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseEvent != null)
                this.CloseEvent(this, EventArgs.Empty);
        }
    }
}
