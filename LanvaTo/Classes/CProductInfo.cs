/*
 * Holds one product's details (index, app key container, product and project names and versions,
 * and an integer SNKey) in a form WPF bindings can watch. Every setter compares the new value with
 * its backing field and, only when they differ, stores it and raises PropertyChanged with the
 * property's name.
 */
using System.ComponentModel;
using System.Windows;

// 产品信息类
namespace LanvaTo.Classes {
    public class CProductInfo : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; the string must match the property name
        /// exactly or bound controls will not refresh.
        /// </summary>
        void Notify (string propertyName)
        {
            // With no subscribers the event is null, so this check keeps an unbound instance from
            // throwing.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private int _Index;
        public int Index {
            get {
                return this._Index;
            }   
            set {
                // Assigning the current value again raises no event, which keeps bindings from
                // redoing work.
                if (value != this._Index) {
                    this._Index = value;
                    this.Notify("Index");
                }
            }
        }
        private string _AppKeyContainer;
        public string AppKeyContainer {
            get {
                return _AppKeyContainer;
            }

            set
            {
                // String inequality compares contents, so an equal string from elsewhere, or null
                // replacing null, raises no notification.
                if (value != this._AppKeyContainer)
                {
                    this._AppKeyContainer = value;
                    this.Notify("AppKeyContainer");
                }
            }
        }
        private string _ProductName;
        public string ProductName {
            get {
                return _ProductName;
            }
            
            set
            {
                if (value != this._ProductName)
                {
                    this._ProductName = value;
                    this.Notify("ProductName");
                }
            }
        }
        private string _ProductVersion;
        public string ProductVersion {
            get {
                return _ProductVersion;
            }

            set
            {
                if (value != this._ProductVersion)
                {
                    this._ProductVersion = value;
                    this.Notify("ProductVersion");
                }
            }
        }
        private string _ProjectName;
        public string ProjectName {
            get {
                return _ProjectName;
            }

            set
            {
                if (value != this._ProjectName)
                {
                    this._ProjectName = value;
                    this.Notify("ProjectName");
                }
            }
        }
        private string _ProjectVersion;
        public string ProjectVersion {
            get {
                return _ProjectVersion;
            }

            set
            {
                if (value != this._ProjectVersion)
                {
                    this._ProjectVersion = value;
                    this.Notify("ProjectVersion");
                }
            }
        }
        /// <summary>
        /// Being an int, SNKey changes are detected by numeric comparison, like Index.
        /// </summary>
        private int _SNKey;
        public int SNKey {
            get {
                return _SNKey;
            }

            set
            {
                if (value != this._SNKey)
                {
                    this._SNKey = value;
                    this.Notify("SNKey");
                }
            }
        }
    }
}
