/*
 * Defines a diagram node: a position, a highlight flag and two ushort diameters, each raising a
 * property-change notification under its own name when set. Colour is left for subclasses to
 * implement. Resnap rounds the stored location to the nearest multiple of a grid step.
 */
using System;
using System.Windows;

namespace BrileTix
{
    public class Node : DiagramObject
    {
        private Point _location;
        public override string Colour { get; set; }

        public override Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }

        private bool _isHighlighted;
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                OnPropertyChanged("IsHighlighted");
            }
        }

        private ushort _diameterX;
        public ushort DiameterX
        {
            get { return _diameterX; }
            set
            {
                _diameterX = value;
                OnPropertyChanged("DiameterX");
            }
        }

        private ushort _diameterY;
        public ushort DiameterY
        {
            get { return _diameterY; }
            set
            {
                _diameterY = value;
                OnPropertyChanged("DiameterY");
            }
        }

        /// <summary>
        /// Rounds each coordinate to the nearest multiple of gridSnap, e.g. step 10 turns X 23 into
        /// 20 and X 27 into 30; Math.Round's default to-even rule sends 25 to 20.
        /// </summary>
        public void Resnap(double gridSnap)
        {
            // The backing field is changed in place because Point is a struct, so assigning
            // Location.X through the property would only alter a copy.
            _location.X = Math.Round(_location.X / gridSnap) * gridSnap;
            _location.Y = Math.Round(_location.Y / gridSnap) * gridSnap;
            // Writing the field skips the Location setter, so the notification must be raised here
            // by hand.
            OnPropertyChanged("Location");
        }
    }
}
