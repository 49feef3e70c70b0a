/*
 * Holds the editable state of a diagram of places, transitions and connecting arcs, reports every
 * change to the view through PropertyChanged, and turns the diagram into place-by-transition
 * matrices for analysis. Editing centres on SelectedObject: the CreatingNew flags and AutoComplete
 * add new items copied from the DefaultObjects template connector and its start place and end
 * transition, then select them, and RemoveNewObjects discards items still marked IsNew. Edits to a
 * multi-selection go through a proxy connector from EditSelectedObjects, whose change handlers
 * copy each changed property onto every selected item. Connector thickness follows Multi through
 * RefreshThickness and a cached maximum. Creation methods dereference DefaultObjects, so it must
 * be set first, as the bool constructor does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace BrileTix
{
    /// <summary>
    /// Lets a data-contract serializer accept Place, Connector and Transition instances where a
    /// property is typed by a base class, as SelectedObject is.
    /// </summary>
    [KnownType(typeof(Place))]
    [KnownType(typeof(Connector))]
    [KnownType(typeof(Transition))]
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every public static property of Colors, so a picker can list the named colours; filled
        /// in both constructors and left out of serialization.
        /// </summary>
        [IgnoreDataMember]
        public PropertyInfo[] ColourPalet { get; set; }

        /// <summary>
        /// Created on first read, so callers never see null.
        /// </summary>
        [IgnoreDataMember]
        public ObservableCollection<Results> ResultItems => _resultItems ?? (_resultItems = new ObservableCollection<Results>());

        private ObservableCollection<Results> _resultItems;

        /// <summary>
        /// Places, Transitions and Connectors are each created on first read and never replaced;
        /// GetResults uses their order as matrix indexes, so reordering a collection renumbers its
        /// rows or columns.
        /// </summary>
        public ObservableCollection<Place> Places => _places ?? (_places = new ObservableCollection<Place>());

        private ObservableCollection<Place> _places;

        public ObservableCollection<Transition> Transitions => _transitions ?? (_transitions = new ObservableCollection<Transition>());

        private ObservableCollection<Transition> _transitions;

        public ObservableCollection<Connector> Connectors => _connectors ?? (_connectors = new ObservableCollection<Connector>());

        private ObservableCollection<Connector> _connectors;

        private DiagramObject _selectedObject;

        public DiagramObject SelectedObject
        {
            get => _selectedObject;
            set
            {
                // All highlights are cleared first, so after the setter only the ends of a newly
                // selected connector stay highlighted.
                foreach (Place pl in Places)
                {
                    pl.IsHighlighted = false;
                }
                foreach (Transition tr in Transitions)
                {
                    tr.IsHighlighted = false;
                }
                {
                    // Closed goes false only when the template DefaultObjects is selected; every
                    // other value, including null, leaves it true.
                    bool closed = true;
                    _selectedObject = value;
                    switch (value)
                    {
                        case Place _:
                            (value as Place).Heading = "Selected Place";
                            break;
                        case Transition _:
                            (value as Transition).Heading = "Selected Transition";
                            break;
                        case Connector _:
                            Connector c = value as Connector;
                            // The multi-edit proxy from EditSelectedObjects keeps its own headings
                            // and the template is labelled in the branch below; any other
                            // connector gets headings naming its ends by kind, with a null end
                            // left untouched.
                            if (c.Heading != "Selected Objects" && c != DefaultObjects)
                            {
                                c.Heading = "Selected Connector";
                                if (c.Start != null && c.Start is Place)
                                    c.Start.Heading = "Input Place";
                                else if (c.Start != null && c.Start is Transition)
                                    c.Start.Heading = "Input Transition";

                                if (c.End != null && c.End is Place)
                                    c.End.Heading = "Output Place";
                                else if (c.End != null && c.End is Transition)
                                    c.End.Heading = "Output Transition";
                            }
                            else if (c == DefaultObjects)
                            {
                                // The template's Start and End are used without a null check, so
                                // DefaultObjects must always carry both, as the bool constructor
                                // sets up.
                                c.Heading = "Default Objects";
                                c.ConnectorHeading = "Default Connector";
                                c.Start.Heading = "Default Place";
                                c.End.Heading = "Default Transition";
                                closed = false;
                            }
                            // The Multi editor reads the selected connector, so it is refreshed
                            // whenever any connector is chosen, the proxy and template included.
                            OnPropertyChanged(nameof(MaxMultiThickness));
                            break;
                    }
                    OnPropertyChanged(nameof(SelectedObject));
                    Closed = closed;
                    // Runs after the notification and for every connector, including the template
                    // and the proxy, whose ends are in none of the collections cleared above.
                    if (value is Connector con)
                    {
                        if (con.Start != null) con.Start.IsHighlighted = true;
                        if (con.End != null) con.End.IsHighlighted = true;
                    }
                }
            }
        }

        private bool _closed;

        [IgnoreDataMember]
        public bool Closed
        {
            get => _closed;
            set
            {
                _closed = value;
                OnPropertyChanged(nameof(Closed));
            }
        }

        /// <summary>
        /// Builds a throwaway connector whose start place and end transition serve as editors for
        /// the current multi-selection: each of the three handlers hears a property change on its
        /// proxy and copies the new value onto every selected item of that kind. The proxy is in
        /// none of the collections, and the heading set here is what the SelectedObject setter
        /// checks to leave its labels alone. Only the place proxy gets MultiSelection.
        /// </summary>
        public void EditSelectedObjects()
        {
            Connector c = new Connector { Heading = "Selected Objects", ConnectorHeading = "Selected Connectors" };
            c.Start = new Place { Heading = "Selected Places", MultiSelection = true };
            c.End = new Transition { Heading = "Selected Transitions" };
            c.PropertyChanged += Connector_PropertyChanged;
            c.Start.PropertyChanged += Place_PropertyChanged;
            c.End.PropertyChanged += Transition_PropertyChanged;
            SelectedObject = c;
        }

        /// <summary>
        /// Template whose Start place and End transition supply names and settings for new items;
        /// every creation method dereferences it, so it must be set before any of them runs.
        /// </summary>
        public Connector DefaultObjects { get; set; }

        private ushort _countSelected;

        public ushort CountSelected
        {
            get => _countSelected;
            set
            {
                _countSelected = value;
                OnPropertyChanged(nameof(CountSelected));
                // Delete is enabled only while the count is above zero; callers keep this count,
                // it is not derived from ItemSelected.
                DeleteCommand.IsEnabled = value > 0;
            }
        }

        string _nameOfNet;

        public Guid GuidOfNet { get; set; }
        public string NameOfNet
        {
            // An unsaved net shows a trailing asterisk: "new net" reads "new net*" until Saved is
            // set true.
            get => Saved ? _nameOfNet : _nameOfNet + "*";
            set
            {
                _nameOfNet = value;
                OnPropertyChanged("");
            }
        }

        private bool _showNames;
        public bool ShowNames
        {
            get => _showNames;
            set
            {
                _showNames = value;
                OnPropertyChanged(nameof(ShowNames));
            }
        }

        private bool _useMultiConThickness;

        public bool UseMultiConThickness
        {
            get => _useMultiConThickness;
            set
            {
                if (value)
                {
                    // Turning the mode on rescans the maximum Multi over all connectors (Reset
                    // with value 0 always meets value <= maximum) and rescales every path; turning
                    // it off flattens every path to thickness 1.
                    RefreshThickness(true, 0);
                }
                else
                {
                    foreach (Connector c in Connectors)
                    {
                        c.ThicknessOFPath = 1;
                    }
                }
                _useMultiConThickness = value;
                OnPropertyChanged(nameof(UseMultiConThickness));
            }
        }

        private bool _showCurrentCoordinates;
        public bool ShowCurrentCoordinates
        {
            get => _showCurrentCoordinates;
            set
            {
                _showCurrentCoordinates = value;
                OnPropertyChanged(nameof(ShowCurrentCoordinates));
            }
        }

        private bool _showAllCoordinates;
        public bool ShowAllCoordinates
        {
            get => _showAllCoordinates;
            set
            {
                _showAllCoordinates = value;
                OnPropertyChanged(nameof(ShowAllCoordinates));
            }
        }

        private double _showGrid;
        public double ShowGrid
        {
            get => _showGrid;
            set
            {
                _showGrid = value;
                OnPropertyChanged(nameof(ShowGrid));
            }
        }

        private Rect _gridSize;
        /// <summary>
        /// A square tile with SnappingDelta on each side; it has no setter and changes only through
        /// SnappingDelta.
        /// </summary>
        public Rect GridSize
        {
            get => _gridSize;
        }

        private byte _snappingDelta;

        public byte SnappingDelta
        {
            get => _snappingDelta;
            set
            {
                _snappingDelta = value;

                // Every node is resnapped to the new step whether or not Snapping is on, and
                // connectors refresh only after all nodes have been resnapped. Example: a delta of
                // 30 gives a 30 by 30 tile.
                _gridSize = new Rect(0, 0, value, value);
                foreach (Place pl in Places)
                {
                    pl.Resnap(SnappingDelta);
                }
                foreach (Transition tr in Transitions)
                {
                    tr.Resnap(SnappingDelta);
                }
                foreach (Connector c in Connectors)
                {
                    c.RefreshPoints();
                }
                OnPropertyChanged(nameof(GridSize));
                OnPropertyChanged(nameof(SnappingDelta));
            }
        }

        private bool _snapping;
        public bool Snapping
        {
            get => _snapping;
            set
            {
                // Only switching on realigns the diagram; switching off leaves every position
                // where it is.
                if (value)
                {
                    foreach (Place p in Places)
                    {
                        p.Resnap(SnappingDelta);
                    }
                    foreach (Transition tr in Transitions)
                    {
                        tr.Resnap(SnappingDelta);
                    }
                    foreach (Connector c in Connectors)
                    {
                        c.RefreshPoints();
                    }
                }
                _snapping = value;
                OnPropertyChanged(nameof(Snapping));
            }
        }

        private double _zoomScale;
        public double ZoomScale
        {
            get => _zoomScale;
            set
            {
                _zoomScale = value;
                OnPropertyChanged(nameof(ZoomScale));
            }
        }

        private Vector _zoomPos;

        public Vector ZoomPosition
        {
            get => _zoomPos;
            set
            {
                _zoomPos = value;
                OnPropertyChanged(nameof(ZoomPosition));
            }
        }

        private ushort _areaHeight;
        public ushort AreaHeight
        {
            get => _areaHeight;
            set
            {
                _areaHeight = value;
                // Resizing the drawing area marks the net unsaved, which adds the asterisk to
                // NameOfNet; AreaWidth does the same.
                Saved = false;
                OnPropertyChanged(nameof(AreaHeight));
            }
        }

        private ushort _areaWidth;
        public ushort AreaWidth
        {
            get => _areaWidth;
            set
            {
                _areaWidth = value;
                Saved = false;
                OnPropertyChanged(nameof(AreaWidth));
            }
        }

        private double _speedOfAnimation;
        public double SpeedOfAnimInSeconds
        {
            get => _speedOfAnimation;
            set
            {
                _speedOfAnimation = value;
                OnPropertyChanged(nameof(SpeedOfAnimInSeconds));
                // The two derived durations have no setters, so their notifications are raised
                // here.
                OnPropertyChanged(nameof(SpeedOfAnimation));
                OnPropertyChanged(nameof(SpeedOfAnimation2));
            }
        }

        /// <summary>
        /// Milliseconds come from 5 * exp(0.6931471806 * speed), truncated to int. Example: speed
        /// 6.5 gives exp(4.5055) of about 90.51, times 5 is 452.5, so 452 ms; speed 0 gives 5 ms.
        /// </summary>
        public Duration SpeedOfAnimation => new Duration(new TimeSpan(0, 0, 0, 0, (int)(5 * Math.Exp(0.6931471806 * _speedOfAnimation))));
        /// <summary>
        /// One tenth of the same value before truncation: speed 6.5 gives 45 ms, and speeds below 1
        /// give 0 ms.
        /// </summary>
        public Duration SpeedOfAnimation2 => new Duration(new TimeSpan(0, 0, 0, 0, (int)(5 * Math.Exp(0.6931471806 * _speedOfAnimation) / 10)));

        private bool _usingCapacity;
        public bool UsingCapacity
        {
            get => _usingCapacity;
            set
            {
                _usingCapacity = value;
                OnPropertyChanged(nameof(UsingCapacity));
            }
        }

        private bool _stochastic;
        public bool Stochastic
        {
            get => _stochastic;
            set
            {
                _stochastic = value;
                OnPropertyChanged(nameof(Stochastic));
            }
        }

        private bool _solveQ;
        public bool SolveQ
        {
            get => _solveQ;
            set
            {
                _solveQ = value;
                OnPropertyChanged(nameof(SolveQ));
            }
        }

        private bool _saved;
        [IgnoreDataMember]
        public bool Saved
        {
            get => _saved;
            set
            {
                _saved = value;
                // Only NameOfNet is notified, because its displayed text depends on this flag.
                OnPropertyChanged(nameof(NameOfNet));
            }
        }

        private string _backGroundColour;

        public string BackGroundColour
        {
            get => _backGroundColour;
            set
            {
                _backGroundColour = value;
                OnPropertyChanged(nameof(BackGroundColour));
            }
        }

        [IgnoreDataMember]
        public PropertyInfo BackGroundColourItem
        {
            // Finds the Colors property whose name matches BackGroundColour; an unknown or null
            // name yields null.
            get => typeof(Colors)
                    .GetProperties()
                    .Where(x => x.Name == BackGroundColour)
                    .FirstOrDefault();
            set
            {
                // value must not be null, since its Name is read; BackGroundColour's own setter
                // already notifies, so this second notification repeats it.
                BackGroundColour = value.Name;
                OnPropertyChanged(nameof(BackGroundColour));
            }
        }

        private bool _m1;
        public bool M1
        {
            get => _m1;
            set
            {
                _m1 = value;
                // M1 and M3 switch SolveQ off when turned on; M2 does not, and turning any of them
                // off leaves SolveQ as it is.
                if (value)
                    SolveQ = false;
                OnPropertyChanged(nameof(M1));
            }
        }

        private bool _m2;
        public bool M2
        {
            get => _m2;
            set
            {
                _m2 = value;
                OnPropertyChanged(nameof(M2));
            }
        }

        private bool _m3;
        public bool M3
        {
            get => _m3;
            set
            {
                _m3 = value;
                if (value)
                    SolveQ = false;
                OnPropertyChanged(nameof(M3));
            }
        }

        private uint _simSteps;

        public uint SimSteps
        {
            get => _simSteps;
            set
            {
                _simSteps = value;
                OnPropertyChanged(nameof(SimSteps));
            }
        }

        private int _simStep;

        public int SimStep
        {
            get => _simStep;
            set
            {
                _simStep = value;
                OnPropertyChanged(nameof(SimStep));
            }
        }

        private double _simStepD;

        public double SimStepD
        {
            get => _simStepD;
            set
            {
                _simStepD = value;
                OnPropertyChanged(nameof(SimStepD));
            }
        }

        private uint _numberOfSim;

        public uint NumberOfSim
        {
            get => _numberOfSim;
            set
            {
                _numberOfSim = value;
                OnPropertyChanged(nameof(NumberOfSim));
            }
        }

        private uint _simTime;

        public uint SimTime
        {
            get => _simTime;
            set
            {
                _simTime = value;
                OnPropertyChanged(nameof(SimTime));
            }
        }

        private bool _useSimCycles;

        public bool UseSimCycles
        {
            get => _useSimCycles;
            set
            {
                _useSimCycles = value;
                OnPropertyChanged(nameof(UseSimCycles));
            }
        }

        private bool _t1;

        public bool T1
        {
            get => _t1;
            set
            {
                _t1 = value;
                OnPropertyChanged(nameof(T1));
            }
        }

        private bool _t2;

        public bool T2
        {
            get => _t2;
            set
            {
                _t2 = value;
                OnPropertyChanged(nameof(T2));
            }
        }

        private bool _t3;

        public bool T3
        {
            get => _t3;
            set
            {
                _t3 = value;
                OnPropertyChanged(nameof(T3));
            }
        }

        private bool _t4;

        public bool T4
        {
            get => _t4;
            set
            {
                _t4 = value;
                OnPropertyChanged(nameof(T4));
            }
        }

        private bool _colouringToken;

        public bool ColouringToken
        {
            get => _colouringToken;
            set
            {
                _colouringToken = value;
                foreach (Place p in Places)
                {
                    // Copied onto each existing place's Transparent flag; places added later are
                    // not touched by this setter.
                    p.Transparent = value;
                }
                OnPropertyChanged(nameof(ColouringToken));
            }
        }

        private ushort _maxMulti;
        [IgnoreDataMember]
        public ushort MaxMultiThickness
        {
            // With no connector selected the editor shows 1.
            get => SelectedObject is Connector c ? c.Multi : (ushort)1;
            set
            {
                // The setter expects a connector to be selected, since c is used without a null
                // check in both branches.
                Connector c = SelectedObject as Connector;
                if (UseMultiConThickness)
                {
                    // Records whether this connector held the cached maximum before the change, so
                    // lowering it makes RefreshThickness rescan. Example: Multi values 5 and 3
                    // with maximum 5; setting the 5 to 2 rescans and finds 3, while raising the 3
                    // to 7 just grows the maximum to 7.
                    bool heldMaximum = c.Multi == _maxMulti;
                    c.Multi = value;
                    RefreshThickness(heldMaximum, value);
                }
                else
                {
                    c.Multi = value;
                }
                OnPropertyChanged(nameof(MaxMultiThickness));
            }
        }

        public byte LimitForAnimation
        {
            get => _limitForAnimation;
            set
            {
                _limitForAnimation = value;
                OnPropertyChanged(nameof(LimitForAnimation));
            }
        }

        private byte _limitForAnimation;

        [IgnoreDataMember]
        public string PathToTheFile
        {
            get => _pathToTheFile;
            set
            {
                _pathToTheFile = value;
                OnPropertyChanged(nameof(PathToTheFile));
            }
        }

        private string _pathToTheFile;

        public MainViewModel()
        {
            // Only the snap step and palette are set here; DefaultObjects stays null, and the
            // resnap loops run over empty collections.
            SnappingDelta = 1;
            ColourPalet = typeof(Colors).GetProperties();
        }

        private bool _showSelectionRectangle;
        [IgnoreDataMember]
        public bool ShowSelectionRectangle
        {
            get => _showSelectionRectangle;
            set
            {
                _showSelectionRectangle = value;
                OnPropertyChanged(nameof(ShowSelectionRectangle));
            }
        }

        Point _txtL;
        [IgnoreDataMember]
        public Point TxtL
        {
            get => _txtL;
            set
            {
                _txtL = value;
                OnPropertyChanged(nameof(TxtL));
            }
        }

        private bool _autoComplete;

        [IgnoreDataMember]
        public bool AutoComplete
        {
            get => _autoComplete;
            set
            {
                // Switching on while a place or transition is selected draws an arc from it to a
                // fresh node of the other kind: CreateNewConnector starts the arc at the selected
                // node and selects the arc, the CreatingNew flag adds and selects the new node,
                // that node becomes the arc's End, and then only the arc and that node remain
                // selected.
                if (value == true && SelectedObject != null && SelectedObject is Node)
                {
                    CreateNewConnector();
                    Connector c = SelectedObject as Connector;
                    if (c.Start is Place)
                        CreatingNewTransition = true;
                    else
                        CreatingNewPlace = true;

                    // At this point SelectedObject is the node just made by the CreatingNew
                    // setter, not the node the arc starts from.
                    c.End = SelectedObject as Node;
                    DiselectAll();
                    c.End.ItemSelected = true;
                    c.ItemSelected = true;
                    CountSelected = 2;
                    SelectedObject = c;
                }
                else if (value == true && SelectedObject != null && SelectedObject is Connector && SelectedObject != DefaultObjects)
                {
                    // A selected connector other than the template is completed the same way; a
                    // null Start counts as not a place, so a new place is made.
                    Connector c = SelectedObject as Connector;
                    if (c.Start is Place)
                        CreatingNewTransition = true;
                    else
                        CreatingNewPlace = true;

                    c.End = SelectedObject as Node;
                    DiselectAll();
                    c.End.ItemSelected = true;
                    c.ItemSelected = true;
                    CountSelected = 2;
                    SelectedObject = c;
                }
                else if (value == true)
                {
                    // Any other selection, including the template or nothing, only starts a new
                    // connector, which gets a Start only when a node was selected.
                    CreateNewConnector();
                }
                // The flag is stored after the work, so setting false does nothing beyond storing
                // it.
                _autoComplete = value;
                OnPropertyChanged(nameof(AutoComplete));
            }
        }

        public MainViewModel(bool init)
        {
            // Builds the template every creation method copies: connector C, place P and
            // transition T with their default look and parameters.
            Connector def = new Connector
            {
                Name = "C",
                Colour = "DarkBlue",
                Multi = 1,
                ThicknessOFPath = 1,
                Bezier = false,
                Smooth = false,
                DeltaHead = 15
            };
            // TxtL still holds the default Point here, so the template place and transition sit at
            // the origin.
            def.Start = new Place
            {
                Name = "P",
                Location = TxtL,
                DiameterX = 50,
                DiameterY = 50,
                Capacity = 1,
                Colour = "Yellow"
            };
            def.End = new Transition
            {
                Name = "T",
                Location = TxtL,
                DiameterX = 20,
                DiameterY = 50,
                Lambda = 1,
                Stoch = false,
                Determ = false,
                Colour = "Yellow"
            };
            DefaultObjects = def;
            // Selecting the template labels its headings and leaves Closed false.
            SelectedObject = def;

            BackGroundColour = "GhostWhite";
            // No connectors exist yet, so this only caches a maximum of 0.
            UseMultiConThickness = true;
            // Saved is still false, so the name reads "new net*".
            NameOfNet = "new net";
            AreaHeight = 10000;
            AreaWidth = 20000;
            T1 = true;
            M2 = true;
            ZoomScale = 1;
            SpeedOfAnimInSeconds = 6.5;
            UsingCapacity = true;
            ShowAllCoordinates = true;
            ShowNames = true;
            AutoComplete = false;
            ShowGrid = 1;
            SnappingDelta = 30;
            Snapping = true;
            GuidOfNet = Guid.NewGuid();
            SolveQ = false;
            // Integer halves of the area minus fixed offsets: with 20000 by 10000 this gives
            // (9000, 4500).
            ZoomPosition = new Vector(AreaWidth / 2 - 1000, AreaHeight / 2 - 500);
            ColourPalet = typeof(Colors).GetProperties();

        }

        #region Properties changed handlers
        /// <summary>
        /// Copies a change on the proxy transition onto every selected transition, copying only the
        /// property named in the event; a change named ColourName copies Colour, and unlisted names
        /// such as Heading fall through to default.
        /// </summary>
        private void Transition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Name = (sender as Transition).Name;
                    }
                    break;
                case "DiameterX":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.DiameterX = (sender as Transition).DiameterX;
                    }
                    break;
                case "DiameterY":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.DiameterY = (sender as Transition).DiameterY;
                    }
                    break;
                case "Lambda":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Lambda = (sender as Transition).Lambda;
                    }
                    break;
                case "Location":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Location = (sender as Transition).Location;
                    }
                    break;
                case "ColourName":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Colour = (sender as Transition).Colour;
                    }
                    break;
                case "Stoch":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Stoch = (sender as Transition).Stoch;
                    }
                    break;
                case "Determ":
                    foreach (Transition tr in Transitions)
                    {
                        if (tr.ItemSelected)
                            tr.Determ = (sender as Transition).Determ;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The same copy-out for places; the proxy place is not in Places, so its values reach only
        /// the real selected places.
        /// </summary>
        private void Place_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.Name = (sender as Place).Name;
                    }
                    break;
                case "InitTokens":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.InitTokens = (sender as Place).InitTokens;
                    }
                    break;
                case "Capacity":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.Capacity = (sender as Place).Capacity;
                    }
                    break;
                case "DiameterX":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.DiameterX = (sender as Place).DiameterX;
                    }
                    break;
                case "DiameterY":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.DiameterY = (sender as Place).DiameterY;
                    }
                    break;
                case "Location":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.Location = (sender as Place).Location;
                    }
                    break;
                case "ColourName":
                    foreach (Place pl in Places)
                    {
                        if (pl.ItemSelected)
                            pl.Colour = (sender as Place).Colour;
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// The same copy-out for connectors; Multi is copied straight onto each selected connector
        /// without going through MaxMultiThickness, so RefreshThickness does not run for it.
        /// </summary>
        private void Connector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Name = (sender as Connector).Name;
                    }
                    break;
                case "DeltaHead":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.DeltaHead = (sender as Connector).DeltaHead;
                    }
                    break;
                case "Bezier":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Bezier = (sender as Connector).Bezier;
                    }
                    break;
                case "Smooth":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Smooth = (sender as Connector).Smooth;
                    }
                    break;
                case "ColourName":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Colour = (sender as Connector).Colour;
                    }
                    break;
                case "Multi":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Multi = (sender as Connector).Multi;
                    }
                    break;
                case "Inhibitor":
                    foreach (Connector c in Connectors)
                    {
                        if (c.ItemSelected)
                            c.Inhibitor = (sender as Connector).Inhibitor;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // 1, 2, and 3 for creating the objects

        private bool _creatingNewPlace;
        [IgnoreDataMember]
        public bool CreatingNewPlace
        {
            get => _creatingNewPlace;
            set
            {
                // Notified before acting; true adds and selects a new place, false discards every
                // IsNew item of all three kinds, not only places.
                _creatingNewPlace = value;
                OnPropertyChanged(nameof(CreatingNewPlace));
                if (value)
                {
                    CreateNewPlace();
                }
                else
                {
                    RemoveNewObjects();
                }
            }
        }

        /// <summary>
        /// Copies the template place's settings into a new place marked IsNew. Names come from the
        /// count: template P with 4 places gives P5, and after deletions a name can repeat, as
        /// removing P2 from P1 to P3 makes the next one P3 again.
        /// </summary>
        public void CreateNewPlace()
        {
            Place d = DefaultObjects.Start as Place;
            Place p = new Place
            {
                Name = d.Name + (Places.Count + 1),
                IsNew = true,
                Location = d.Location,
                DiameterX = d.DiameterX,
                DiameterY = d.DiameterY,
                InitTokens = d.InitTokens,
                Capacity = d.Capacity,
                Colour = d.Colour
            };
            Places.Add(p);
            SelectedObject = p;
        }

        private bool _creatingNewTransition;
        [IgnoreDataMember]
        public bool CreatingNewTransition
        {
            get => _creatingNewTransition;
            set
            {
                _creatingNewTransition = value;
                OnPropertyChanged(nameof(CreatingNewTransition));
                if (value)
                {
                    CreateNewTransition();
                }
                else
                {
                    RemoveNewObjects();
                }
            }
        }

        public void CreateNewTransition()
        {
            Transition d = DefaultObjects.End as Transition;
            // Copies the template's name prefix, location, size, Lambda and colour, named by count
            // as for places; Stoch and Determ are not copied.
            Transition t = new Transition
            {
                Name = d.Name + (Transitions.Count + 1),
                IsNew = true,
                Location = d.Location,
                DiameterX = d.DiameterX,
                DiameterY = d.DiameterY,
                Lambda = d.Lambda,
                Colour = d.Colour
            };
            Transitions.Add(t);
            SelectedObject = t;
        }

        private bool _creatingNewConnector;
        [IgnoreDataMember]
        public bool CreatingNewConnector
        {
            get => _creatingNewConnector;
            set
            {
                _creatingNewConnector = value;
                OnPropertyChanged(nameof(CreatingNewConnector));
                if (value)
                {
                    // AutoComplete is cleared first; with false its setter only stores the flag,
                    // so it cannot start a second connector.
                    AutoComplete = false;
                    CreateNewConnector();
                }
                else
                {
                    RemoveNewObjects();
                }
            }
        }

        public void CreateNewConnector()
        {
            // New connectors copy the template's look and Multi; thickness is not rescaled here.
            Connector c = new Connector
            {
                Name = DefaultObjects.Name + (Connectors.Count + 1),
                IsNew = true,
                Multi = DefaultObjects.Multi,
                ThicknessOFPath = DefaultObjects.ThicknessOFPath,
                Bezier = DefaultObjects.Bezier,
                Smooth = DefaultObjects.Smooth,
                DeltaHead = DefaultObjects.DeltaHead,
                Colour = DefaultObjects.Colour
            };
            Connectors.Add(c);
            // A selected place or transition becomes the Start; with a connector selected, which
            // includes the template after DiselectAll, Start stays null.
            if (SelectedObject != null && SelectedObject is Connector == false)
                c.Start = SelectedObject as Node;

            SelectedObject = c;
        }

        public void RemoveNewObjects()
        {
            // The template is selected before removal so SelectedObject is not left on a removed
            // item; each match is copied with ToList because removing from an ObservableCollection
            // while enumerating it throws.
            SelectedObject = DefaultObjects;
            Places.Where(x => x.IsNew).ToList().ForEach(x => Places.Remove(x));
            Transitions.Where(x => x.IsNew).ToList().ForEach(x => Transitions.Remove(x));
            Connectors.Where(x => x.IsNew).ToList().ForEach(x => Connectors.Remove(x));
        }

        #region Selection handlers
        /// <summary>
        /// Resets the selection to the template and clears ItemSelected on every item, connector
        /// midpoints included.
        /// </summary>
        public void DiselectAll()
        {
            SelectedObject = DefaultObjects;
            CountSelected = 0;
            foreach (Place pl in Places)
            {
                pl.ItemSelected = false;
            }
            foreach (Transition tr in Transitions)
            {
                tr.ItemSelected = false;
            }
            foreach (Connector c in Connectors)
            {
                c.ItemSelected = false;
                foreach (MidPoint mp in c.MidPoints)
                {
                    mp.ItemSelected = false;
                }
            }
        }

        public void SelectAllNodes()
        {
            foreach (Place pl in Places)
            {
                pl.ItemSelected = true;
            }
            foreach (Transition tr in Transitions)
            {
                tr.ItemSelected = true;
            }
            // The count is a ushort, so totals above 65535 wrap.
            CountSelected = (ushort)(Places.Count + Transitions.Count);
        }

        public void SelectAll()
        {
            foreach (Place pl in Places)
            {
                pl.ItemSelected = true;
            }
            foreach (Transition tr in Transitions)
            {
                tr.ItemSelected = true;
            }
            foreach (Connector c in Connectors)
            {
                c.ItemSelected = true;
                // Midpoints still marked IsNew stay unselected, and midpoints are never added to
                // CountSelected.
                foreach (MidPoint mp in c.MidPoints)
                {
                    if (!mp.IsNew)
                        mp.ItemSelected = true;
                }
            }
            CountSelected = (ushort)(Places.Count + Transitions.Count + Connectors.Count);
        }
        #endregion

        /// <summary>
        /// Maps each connector's Multi linearly onto a path thickness between 1 and 15, tracking
        /// the largest Multi in _maxMulti. With Reset set and the new value not above the cached
        /// maximum, the maximum is recomputed from all connectors, because the old top connector
        /// may have been lowered or deleted, or Multi changed while the cache was not kept;
        /// otherwise the cache only grows.
        /// </summary>
        private void RefreshThickness(bool Reset, ushort value)
        {
            // Thickness bounds that RefreshThickness maps Multi onto.
            const double minT = 1;
            const double maxT = 15;
            if (Reset && value <= _maxMulti)
            {
                _maxMulti = 0;
                foreach (Connector c in Connectors)
                {
                    if (c.Multi > _maxMulti)
                        _maxMulti = c.Multi;
                }
            }
            else
            {
                if (value > _maxMulti)
                    _maxMulti = value;
            }

            // For a maximum between 2 and 14 the formula reduces to thickness equal to Multi, e.g.
            // maximum 5 and Multi 3 give 1 + 2 * 4 / 4 = 3.
            if (maxT > _maxMulti && _maxMulti > 1)
            {
                foreach (Connector c in Connectors)
                    c.ThicknessOFPath = minT + (c.Multi - 1) * (_maxMulti - minT) / (_maxMulti - 1);
            }
            else if (_maxMulti > 1)
            {
                // From 15 upward Multi is scaled so the maximum maps to 15: with maximum 29, Multi
                // 15 gives 1 + 14 * 14 / 28 = 8.
                foreach (Connector c in Connectors)
                    c.ThicknessOFPath = minT + (c.Multi - 1) * (maxT - minT) / (_maxMulti - 1);
            }
            else if (_maxMulti == 1)
            {
                // A maximum of 0, as with no connectors, matches no branch and leaves thicknesses
                // unchanged.
                foreach (Connector c in Connectors)
                    c.ThicknessOFPath = 1;
            }
        }

        private Command _deleteCommand;
        /// <summary>
        /// Created on first use with Delete as its action; CountSelected switches its IsEnabled.
        /// </summary>
        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(Delete));

        public void Delete()
        {
            // Selecting the template first keeps SelectedObject off anything about to be removed.
            SelectedObject = DefaultObjects;
            Saved = false;
            foreach (Place place in Places)
            {

                // Arcs touching a selected node go first, whether or not the arc itself is
                // selected, so no remaining connector points at a removed node.
                if (place.ItemSelected)
                    Connectors.Where(x => x.Start == place || x.End == place).ToList().ForEach(x => Connectors.Remove(x));
            }

            foreach (Transition tran in Transitions)
            {
                if (tran.ItemSelected)
                    Connectors.Where(x => x.Start == tran || x.End == tran).ToList().ForEach(x => Connectors.Remove(x));
            }
            Transitions.Where(x => x.ItemSelected).ToList().ForEach(x => Transitions.Remove(x));
            Places.Where(x => x.ItemSelected).ToList().ForEach(x => Places.Remove(x));
            Connectors.Where(x => x.ItemSelected).ToList().ForEach(x => Connectors.Remove(x)); // Remove after the objects connected to this connector.

            // Rescans the maximum Multi over the remaining connectors and rescales them; zeroing
            // CountSelected then disables DeleteCommand.
            RefreshThickness(true, 0);
            CountSelected = 0;
        }

        /// <summary>
        /// Analyses the net as it is now: the arcs with both ends set give the multiplicities by
        /// the index of their place and transition, parallel arcs adding up.
        /// </summary>
        public Results GetResults()
        {
            // Rows are place positions and columns transition positions in their collections; pt
            // holds place-to-transition arcs, tp transition-to-place arcs and inhibitors
            // place-to-transition inhibitor arcs.
            ushort[,] pt = new ushort[Places.Count, Transitions.Count];
            ushort[,] tp = new ushort[Places.Count, Transitions.Count];
            ushort[,] inhibitors = new ushort[Places.Count, Transitions.Count];
            // Arcs missing an end are skipped, and place-to-place or transition-to-transition arcs
            // match neither branch below.
            foreach (Connector c in Connectors.Where(x => x.Start != null && x.End != null))
            {
                if (c.Start is Place p && c.End is Transition t)
                {
                    // Example: ordinary arcs from the second place to the first transition with
                    // Multi 2 and 3 make pt[1,0] = 5; sums are ushort and wrap past 65535 in an
                    // unchecked context.
                    if (c.Inhibitor)
                        inhibitors[Places.IndexOf(p), Transitions.IndexOf(t)] += c.Multi;
                    else
                        pt[Places.IndexOf(p), Transitions.IndexOf(t)] += c.Multi;
                }
                else if (c.Start is Transition st && c.End is Place ep)
                {
                    // Inhibitor is not read on this branch, so a transition-to-place arc always
                    // counts as an output.
                    tp[Places.IndexOf(ep), Transitions.IndexOf(st)] += c.Multi;
                }
            }
            // Capacities go in as null when UsingCapacity is off; every array follows the same
            // order as the matrix indexes.
            return new Results(pt, tp, inhibitors,
                Places.Select(x => x.InitTokens).ToArray(),
                UsingCapacity ? Places.Select(x => x.Capacity).ToArray() : null,
                Transitions.Select(x => x.Lambda).ToArray());
        }
    }
}
