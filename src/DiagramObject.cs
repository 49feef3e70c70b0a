/*
 * Abstract base for objects drawn in the net, holding a name, a heading, a selection flag and a
 * new-item flag. Each setter stores its value and then raises PropertyChanged with that property's
 * name, so bound views update. Subclasses supply Colour and Location, and ColourItem maps the
 * Colour string onto a named Colors property.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace BrileTix
{
    public abstract class DiagramObject : INotifyPropertyChanged
    {
        private string _name;
        private string _heading;
        private bool _itemSelected;
        private bool _isNew;

        #region Properties
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The heading shown above the object in the parameters editor, such as "Selected Place".
        /// </summary>
        [IgnoreDataMember]
        public string Heading
        {
            get { return _heading; }
            set
            {
                _heading = value;
                OnPropertyChanged("Heading");
            }
        }
        public bool ItemSelected
        {
            get { return _itemSelected; }
            set
            {
                _itemSelected = value;
                OnPropertyChanged("ItemSelected");
            }
        }
        /// <summary>
        /// Connector skips midpoints with this flag set when it builds straight-line segments.
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                OnPropertyChanged("IsNew");
            }
        }
        public abstract string Colour { get; set; }

        [IgnoreDataMember]
        public PropertyInfo ColourItem
        {
            // Matches the Colour string against the Colors property names by exact, case-sensitive
            // comparison, so "Red" yields the Red property and an unknown name yields null.
            get { return typeof(Colors).GetProperties().Where(x => x.Name == Colour).FirstOrDefault(); }
            set
            {
                Colour = value.Name;
                OnPropertyChanged("ColourName");
            }
        }
        public abstract Point Location { get; set; }
        #endregion

        #region Property Changed Propagator
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no handler attached, a property change is silently ignored.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
