/*
 * Holds a transition's display and timing settings: a colour, a Lambda value and whether it is
 * stochastic or deterministic. Its Firing, Fire and Fireable states are excluded from
 * serialization and raise change notifications for the view. The Stoch and Determ setters keep the
 * two flags from both being true, though both can be false.
 */
using System.Runtime.Serialization;

namespace BrileTix
{
    public class Transition : Node
    {
        private bool _firing;
        /// <summary>
        /// Firing, Fire and Fireable are runtime states, so IgnoreDataMember keeps them out of
        /// saved data.
        /// </summary>
        [IgnoreDataMember]
        public bool Firing
        {
            get { return _firing; }
            set
            {
                _firing = value;
                OnPropertyChanged("Firing");
            }
        }

        private bool _fire;
        [IgnoreDataMember]
        public bool Fire
        {
            get { return _fire; }
            set
            {
                _fire = value;
                OnPropertyChanged("Fire");
            }
        }

        private bool _fireable;
        [IgnoreDataMember]
        public bool Fireable
        {
            get { return _fireable; }
            set
            {
                _fireable = value;
                OnPropertyChanged("Fireable");
            }
        }

        /// <summary>
        /// Stored as given; the setter accepts any double, including negatives, without checking.
        /// </summary>
        private double _lambda;
        public double Lambda
        {
            get { return _lambda; }
            set
            {
                _lambda = value;
                OnPropertyChanged("Lambda");
            }
        }

        private string _colour;
        public override string Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                OnPropertyChanged("Colour");
            }
        }

        private bool _stoch;
        public bool Stoch
        {
            get { return _stoch; }
            set
            { 
                // Clears Determ first, which raises its notification. Determ's setter with false
                // does not call back here, so the two setters cannot recurse.
                if(value)
                {
                    Determ = false;
                }
                
                _stoch = value;
                
                OnPropertyChanged("Stoch");
            }
        }

        private bool _determ;
        public bool Determ
        {
            get { return _determ; }
            set
            {
                // Mirrors Stoch: turning this on clears Stoch before the new value is stored, so
                // at most one of the two flags is true.
                if (value)
                {
                    Stoch = false;
                }

                _determ = value;

                OnPropertyChanged("Determ");
            }
        }
    }
}
