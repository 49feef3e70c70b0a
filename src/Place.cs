/*
 * Models a place holding tokens and keeps three counts tied: setting the initial tokens also
 * resets the actual tokens and raises the capacity to fit. Lowering the capacity below the initial
 * count pulls that count down. MultiSelection switches this coupling off. Colour becomes
 * "Transparent" when the Transparent flag is on and the actual count is zero.
 */
using System.Windows;
using System.Runtime.Serialization;

namespace BrileTix
{
    public class Place : Node
    {
        /// <summary>
        /// Not serialized; while true, the InitTokens and Capacity setters store their value
        /// without adjusting each other or ActTokens.
        /// </summary>
        [IgnoreDataMember]
        public bool MultiSelection { get; set; }

        private uint _initTokens;
        public uint InitTokens
        {
            get { return _initTokens; }
            set
            {
                _initTokens = value;
                if (!MultiSelection)
                {
                    // Resets the live count to the new starting value, e.g. InitTokens 5 with
                    // Capacity 3 sets ActTokens to 5 and Capacity to 5.
                    ActTokens = value;

                    if (value > _capacity)
                    {
                        Capacity = value;
                    }
                }
                OnPropertyChanged("InitTokens");

            }
        }

        private uint _actTokens;
        public uint ActTokens
        {
            get { return _actTokens; }
            set
            {
                _actTokens = value;
                // Colour is announced as well because its getter depends on whether ActTokens is
                // zero.
                OnPropertyChanged("Colour");
                OnPropertyChanged("ActTokens");
            }
        }

        private uint _capacity;
        public uint Capacity
        {
            get { return _capacity; }
            set
            {
                _capacity = value;
                // Example: with InitTokens 5, setting Capacity 2 sets InitTokens to 2 and
                // ActTokens to 2. The nested Capacity check is then 2 > 2, which is false, so the
                // recursion stops.
                if (value < _initTokens && !MultiSelection)
                {
                    InitTokens = value;
                }
                OnPropertyChanged("Capacity");
            }
        }

        private bool _transparent;
        public bool Transparent
        {
            get { return _transparent; }
            set
            {
                _transparent = value;
                OnPropertyChanged("Colour");
                OnPropertyChanged("Transparent");
            }
        }

        private string _colour;
        public override string Colour
        {
            get
            {
                // Only an empty transparent place reports "Transparent"; any token brings back the
                // stored colour.
                if (Transparent && ActTokens == 0)
                {
                    return "Transparent";
                }
                else
                {
                    return _colour;
                }
                    
            }
            set
            {
                _colour = value;
                OnPropertyChanged("Colour");
            }
        }
    }
}
