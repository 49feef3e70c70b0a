using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace BrileTix
{
    /// <summary>
    /// Class used for representation of a connector in the net.
    /// Instance of this class contains infomation about its start and end and between them 
    /// the connector can have a number of middlepoints that influence its shape
    /// </summary>
    public class Connector : DiagramObject
    {
        private PathGeometry  _pathData = new PathGeometry();
        private string _tokenColour;
        private string _connectorHeading;
        private bool _showToken;
        private Point _inhibitorCenter;
        private Point _endToArrow;
        private PointCollection _arrowHead;
        private Point _endIntersect;
        private Point _startIntersect;
        private Point _labelPosition;
        private string _colour;
        private ObservableCollection<MidPoint> _midpoints;
        private Node _start;
        private Node _end;
        private ushort _multi;
        private double _thicknessOfPath;
        private bool _bezier;
        private bool _inhibitor;
        private bool _smooth;
        private byte _deltaHead;

        #region Properties
        [IgnoreDataMember]
        public string TokenColour
        {
            get { return _tokenColour; }
            set
            {
                _tokenColour = value;
                OnPropertyChanged("TokenColour");
            }
        }
        [IgnoreDataMember]
        public string ConnectorHeading
        {
            get { return _connectorHeading; }
            set 
            {
                _connectorHeading = value;
                OnPropertyChanged("ConnectorHeading");
            }
        }
        [IgnoreDataMember]
        public override Point Location
        {
            // Always returns (0,0) and ignores writes; a connector is placed by its end nodes and
            // midpoints, not by one location.
            get { return new Point(); }
            set { }
        }

        /// <summary>
        /// used for calculation of the transition label position if connector is INHIBITOR
        /// </summary>
        [IgnoreDataMember]
        public PathGeometry PathData
        {
            get { return  _pathData; }
            set 
            {
                _pathData = value;
                OnPropertyChanged("PathData");
            }
        }
        /// <summary>
        /// the diameter of the ellipse that is used as simulation token
        /// </summary>
        public double TokenSize
        {
            // Grows with the path thickness: thickness 2 gives a token 17 wide.
            get { return 15 + ThicknessOFPath; }
        }
        /// <summary>
        /// true if the rectangle that represents the position of the token should be shown
        /// </summary>
        [IgnoreDataMember]
        public bool ShowToken
        {
            get { return _showToken; }
            set 
            {
                _showToken = value;
                OnPropertyChanged("ShowToken");
            }
        }
        /// <summary>
        /// represents the centre of the ellipse drawn on the end of the connector
        /// if/when its end is an INHIBITOR
        /// </summary>
        [IgnoreDataMember]
        public Point InhibitorCenter
        {
            get { return _inhibitorCenter; }
            set 
            {
                _inhibitorCenter = value;
                OnPropertyChanged("InhibitorCenter");
            }
        }
        /// <summary>
        /// temporary end point after the end intersect that is used as base
        /// of the position for the new middlepoint when adding new middlepoint
        /// in the connector in the position of the arrowhead
        /// </summary>
        [IgnoreDataMember]
        public Point EndToArrow
        {
            get { return _endToArrow; }
            set 
            {
                _endToArrow = value; 
                OnPropertyChanged("EndToArrow"); 
            }
        }
        /// <summary>
        /// a collecion of points that represents an ARROWHEAD in the case of REGULAR connector
        /// </summary>
        [IgnoreDataMember]
        public PointCollection ArrowHead
        {
            get { return _arrowHead; }
            set 
            {
                _arrowHead = value;
                OnPropertyChanged("ArrowHead");
            }
        }
        /// <summary>
        /// A point where connector is intersected with the end node
        /// </summary>
        [IgnoreDataMember]
        public Point EndIntersect
        {
            get { return _endIntersect; }
            set 
            {
                _endIntersect = value;
                OnPropertyChanged("EndIntersect");
            }
        }
        /// <summary>
        /// A point where connector is intersected with the start node
        /// </summary>
        [IgnoreDataMember]
        public Point StartIntersect
        {
            get { return _startIntersect; }
            set 
            {
                _startIntersect = value;
                OnPropertyChanged("StartIntersect");
            }
        }

        /// <summary>
        /// a point wjhere label shoud be put
        /// </summary>
        [IgnoreDataMember]
        public Point LabelPosition
        {
            get { return _labelPosition; }
            set 
            {
                _labelPosition = value;
                OnPropertyChanged("LabelPosition");
            }
        }
        public override string Colour
        {
            get { return _colour; }
            set
            {
                _colour = value; 
                OnPropertyChanged("Colour");
            }
        }
        /// <summary>
        /// is an obserbable collection containing midpoints between which connectors are format as bezier curves or as polyline (line segments) 
        /// </summary>
        public ObservableCollection<MidPoint> MidPoints
        {
            // Created lazily so the collection exists even when the constructor is bypassed, as in
            // data-contract deserialization.
            get { return _midpoints ?? (_midpoints = new ObservableCollection<MidPoint>()); }
        }
        /// <summary>
        /// the node that is the start of the connector
        /// </summary>
        public Node Start
        {
            get { return _start; }
            set 
            {
                _start = value;
                OnPropertyChanged("Start");
            }
        }
        /// <summary>
        /// the node that is the end of the connector
        /// </summary>
        public Node End
        {
            get { return _end; }
            set 
            {
                _end = value;
                OnPropertyChanged("End");
            }
        }
        /// <summary>
        /// Multiplicity of the connector
        /// </summary>
        public ushort Multi
        {
            get { return _multi; }
            set 
            {
                _multi = value;
                OnPropertyChanged("Multi"); 
            }
        }
        /// <summary>
        /// thickness of connector it is not used currently, but if so it can influence drawn object of the connector
        /// </summary>
        public double ThicknessOFPath
        {
            get { return _thicknessOfPath; }
            set
            {
                _thicknessOfPath = value;
                OnPropertyChanged("ThicknessOFPath");
                // TokenSize is derived from the thickness, so it is announced here too.
                OnPropertyChanged("TokenSize");
            }
        }
        /// <summary>
        /// if set to true the parts between midpoints are shaped as bezier segmenst othervise are shaped like line segments
        /// </summary>
        public bool Bezier
        {
            get { return _bezier; }
            set 
            {
                _bezier = value;
                // Smooth always follows Bezier; setting Smooth alone does not change the curve.
                if (value)
                { Smooth = true; }
                else { Smooth = false; }
                RefreshPoints();
                OnPropertyChanged("Bezier"); 
            }
        }
        /// <summary>
        /// if set to true the end of the connector shoud have inhibitor ellipse
        /// </summary>
        public bool Inhibitor
        {
            get { return _inhibitor; }
            set 
            {
                // The value is stored only when End is a Transition; otherwise the old value
                // stays, yet the change is still announced. Set End before Inhibitor.
                if (this.End is Transition)
                {
                    _inhibitor = value;
                    RefreshPoints();
                }
                OnPropertyChanged("Inhibitor"); 
            }
        }
        /// <summary>
        /// helper that helps UI if 
        /// bezier connector is choosen from UI
        /// </summary>
        public bool Smooth
        {
            get { return _smooth; }
            set
            {
                _smooth = value;
                OnPropertyChanged("Smooth");
            }
        }
        /// <summary>
        /// this is the value where the length of a line that is crossing
        /// the arrow head is mesured and used for drawhing of the arrowHead
        /// </summary>
        public byte DeltaHead
        {
            get { return _deltaHead; }
            set
            {
                _deltaHead = value;
                // Recomputes straight away, so with Start or End unset the call returns without
                // drawing.
                RefreshPoints();
                OnPropertyChanged("DeltaHead");
            }
        }
        #endregion

        /// <summary>
        /// this is the actual processing of connector point refresh
        /// this method is called when start or end node has changed,
        ///  or when any of middlepoints has changed, 
        ///  or when dragging is in the process and any of these changed
        /// </summary>
        public void RefreshPoints()
        {
            PointCollection pcol = new PointCollection();
            // Nothing is computed until both ends exist, which is the case while an arc is still
            // being dragged.
            if (_end == null || _start == null)
            {
                return;
            }

            Point EndDiameter = new Point(_end.DiameterX / 2, _end.DiameterY / 2);
            Point StartDiameter = new Point(_start.DiameterX / 2, _start.DiameterY / 2);
            Point End = _end.Location;
            Point Start = _start.Location;
            Point NextMid, PrevMid;
            // NextMid is the point the arc arrives at End from, PrevMid the point it leaves Start
            // toward. With fewer than two midpoints each is the opposite node's centre; otherwise
            // the second-to-last and second midpoints are used, skipping the end midpoints that
            // are recalculated below.
            if (MidPoints.Count < 2)
            {
                NextMid = _start.Location;
                PrevMid = _end.Location;
            }
            else
            {
                NextMid = MidPoints[MidPoints.Count - 2].Location;
                PrevMid = MidPoints[1].Location;
            }
            // Absolute slope of the final leg; the signs are restored by the quadrant branches
            // below. A vertical leg gives infinity and equal points give NaN.
            double k = Math.Abs(End.Y - NextMid.Y) / Math.Abs(End.X - NextMid.X);
            // A place is an ellipse and a transition a rectangle, so the start and end shapes are
            // always opposite kinds.
            if (_end is Place)
            {
                StartIntersect = GetInterRect(Start, StartDiameter, PrevMid);
                pcol.Add(GetInterEllipse(End, EndDiameter, NextMid));
            }
            else
            {
                StartIntersect = GetInterEllipse(Start, StartDiameter, PrevMid);
                pcol.Add(GetInterRect(End, EndDiameter, NextMid));
            }
            if (Inhibitor)
            {
                double angle = Math.Atan(k);
                Point center = new Point();
                // The inhibitor circle's centre lies DeltaHead/2 back from the end point, so the
                // circle touches the node.
                double radius = DeltaHead / 2.0; //now is circle only
                // Clamped when the last leg is shorter than DeltaHead, so the mark never reaches
                // past NextMid.
                if (DeltaHead > (pcol[0] - NextMid).Length)
                {
                    radius = (pcol[0] - NextMid).Length / 2.0;
                }
                if (NextMid.X < pcol[0].X)
                {
                    if (NextMid.Y < pcol[0].Y)
                    {
                        center = new Point(-radius * Math.Cos(angle) + pcol[0].X, -radius * Math.Sin(angle) + pcol[0].Y);
                    }
                    else if (NextMid.Y > pcol[0].Y)
                    {
                        center = new Point(-radius * Math.Cos(angle) + pcol[0].X, radius * Math.Sin(angle) + pcol[0].Y);
                    }
                    else { center = new Point(-radius * Math.Cos(angle) + pcol[0].X, radius * Math.Sin(angle) + pcol[0].Y); }
                }
                else if (NextMid.X > pcol[0].X)
                {
                    if (NextMid.Y < pcol[0].Y)
                    {
                        center = new Point(radius * Math.Cos(angle) + pcol[0].X, -radius * Math.Sin(angle) + pcol[0].Y);
                    }
                    else if (NextMid.Y > pcol[0].Y)
                    {
                        center = new Point(radius * Math.Cos(angle) + pcol[0].X, radius * Math.Sin(angle) + pcol[0].Y);
                    }
                    else { center = new Point(radius * Math.Cos(angle) + pcol[0].X, radius * Math.Sin(angle) + pcol[0].Y); }
                }
                else if (NextMid.Y < pcol[0].Y)
                { center = new Point(radius * Math.Cos(angle) + pcol[0].X, -radius * Math.Sin(angle) + pcol[0].Y); }
                else if (NextMid.Y > pcol[0].Y)
                { center = new Point(radius * Math.Cos(angle) + pcol[0].X, radius * Math.Sin(angle) + pcol[0].Y); }
                else { center = new Point(pcol[0].X, pcol[0].Y); }

                InhibitorCenter = center;
                // The path stops at the circle's far side: centre (10,0) with end point (15,0)
                // gives EndToArrow (5,0).
                EndToArrow = center - (pcol[0] - center);
            }
            else
            {
                // The arrowhead sides are the leg's angle plus and minus 30 degrees, DeltaHead
                // long.
                double angle1 = Math.Atan(k) + Math.PI / 6;
                double angle2 = Math.Atan(k) - Math.PI / 6;
                Point First = new Point();
                Point Second = new Point();
                double EndDelta = DeltaHead;
                if (DeltaHead > (pcol[0] - NextMid).Length)
                {
                    EndDelta = (pcol[0] - NextMid).Length;
                }
                if (NextMid.X < pcol[0].X)
                {
                    if (NextMid.Y < pcol[0].Y)
                    {
                        First = new Point(-EndDelta * Math.Cos(angle1) + pcol[0].X, -EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(-EndDelta * Math.Cos(angle2) + pcol[0].X, -EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                    else if (NextMid.Y > pcol[0].Y)
                    {
                        First = new Point(-EndDelta * Math.Cos(angle1) + pcol[0].X, EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(-EndDelta * Math.Cos(angle2) + pcol[0].X, EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                    else
                    {
                        First = new Point(-EndDelta * Math.Cos(angle1) + pcol[0].X, EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(-EndDelta * Math.Cos(angle2) + pcol[0].X, EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                }
                else if (NextMid.X > pcol[0].X)
                {
                    if (NextMid.Y < pcol[0].Y)
                    {
                        First = new Point(EndDelta * Math.Cos(angle1) + pcol[0].X, -EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(EndDelta * Math.Cos(angle2) + pcol[0].X, -EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                    else if (NextMid.Y > pcol[0].Y)
                    {
                        First = new Point(EndDelta * Math.Cos(angle1) + pcol[0].X, EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(EndDelta * Math.Cos(angle2) + pcol[0].X, EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                    else
                    {
                        First = new Point(EndDelta * Math.Cos(angle1) + pcol[0].X, EndDelta * Math.Sin(angle1) + pcol[0].Y);
                        Second = new Point(EndDelta * Math.Cos(angle2) + pcol[0].X, EndDelta * Math.Sin(angle2) + pcol[0].Y);
                    }
                }
                else if (NextMid.Y < pcol[0].Y)
                {
                    First = new Point(EndDelta * Math.Cos(angle1) + pcol[0].X, -EndDelta * Math.Sin(angle1) + pcol[0].Y);
                    Second = new Point(EndDelta * Math.Cos(angle2) + pcol[0].X, -EndDelta * Math.Sin(angle2) + pcol[0].Y);
                }
                else if (NextMid.Y > pcol[0].Y)
                {
                    First = new Point(EndDelta * Math.Cos(angle1) + pcol[0].X, EndDelta * Math.Sin(angle1) + pcol[0].Y);
                    Second = new Point(EndDelta * Math.Cos(angle2) + pcol[0].X, EndDelta * Math.Sin(angle2) + pcol[0].Y);
                }
                else
                {
                    // NextMid coincides with the end point, so there is no direction and the head
                    // collapses to one point.
                    First = new Point(pcol[0].X, pcol[0].Y);
                    Second = new Point(pcol[0].X, pcol[0].Y);
                }
                pcol.Add(First);
                pcol.Add(Second);

                // The path stops at the middle of the arrowhead's base so the line does not run
                // through the tip.
                EndToArrow = new Point((First.X + Second.X) / 2, (First.Y + Second.Y) / 2);
                // The label is placed by reflecting the tip through the first side point.
                LabelPosition = First - (pcol[0] - First);
                ArrowHead = pcol;
            }
            EndIntersect = pcol[0];
            // A fresh connector gets one midpoint flagged IsNew at the middle of the arc; the
            // first drawing is a straight line only.
            if (MidPoints.Count == 0)
            {
                MidPoint newPoint = new MidPoint();
                newPoint.Location = new Point((StartIntersect.X + EndIntersect.X) / 2, (StartIntersect.Y + EndIntersect.Y) / 2);
                newPoint.IsNew = true;
                MidPoints.Add(newPoint);
                var segments = new[] { new LineSegment(EndToArrow, true) };
                PathData = new PathGeometry();
                PathData.Figures.Add(new PathFigure(StartIntersect, segments, false));
                return;
            }
            if (MidPoints.Count == 1)
            {
                MidPoints[0].Location = new Point((StartIntersect.X + EndToArrow.X) / 2, (StartIntersect.Y + EndToArrow.Y) / 2);
            }
            else
            {
                // The first and last midpoints are always kept at the middle of their neighbouring
                // legs, whatever the user drags.
                MidPoints[0].Location = new Point((StartIntersect.X + MidPoints[1].Location.X) / 2, (StartIntersect.Y + MidPoints[1].Location.Y) / 2);
                MidPoints[MidPoints.Count - 1].Location = new Point((MidPoints[MidPoints.Count - 2].Location.X + EndToArrow.X) / 2, (MidPoints[MidPoints.Count - 2].Location.Y + EndToArrow.Y) / 2);
            }
            if (Bezier && MidPoints.Count > 1)
            {
                var segments = new System.Collections.Generic.List<BezierSegment>();
                int i = 1;
                // Midpoints are consumed as cubic Bezier control points at indexes i, i+2 and i+4,
                // skipping the middle points between them; each segment advances by 6.
                while (i + 4 < MidPoints.Count)
                {
                    segments.Add(new BezierSegment(MidPoints[i].Location, MidPoints[i + 2].Location, MidPoints[i + 4].Location, true));
                    i += 6;
                }
                // The tail is closed to EndToArrow according to how many midpoints remain; other
                // remainders add no closing segment.
                if (i + 4 == MidPoints.Count)
                {
                    segments.Add(new BezierSegment(MidPoints[i].Location, MidPoints[i + 2].Location, EndToArrow, true));
                }
                else if (i + 2 == MidPoints.Count)
                {
                    segments.Add(new BezierSegment(MidPoints[i].Location, MidPoints[i].Location, EndToArrow, true));
                }
                else if (i == MidPoints.Count)
                {
                    segments.Add(new BezierSegment(MidPoints[i - 1].Location, MidPoints[i - 1].Location, EndToArrow, true));
                }
                PathData = new PathGeometry();
                PathData.Figures.Add(new PathFigure(StartIntersect, segments, false));
            }
            else
            {
                var segments = new System.Collections.Generic.List<LineSegment>();

                foreach (MidPoint newPoint in MidPoints)
                {
                    // Midpoints still flagged IsNew are not vertices of the polyline.
                    if (!newPoint.IsNew)
                    {
                        segments.Add(new LineSegment(newPoint.Location, true));
                    }
                }
                segments.Add(new LineSegment(EndToArrow, true));

                PathData = new PathGeometry();
                PathData.Figures.Add(new PathFigure(StartIntersect, segments, false));
            }
        }


        /// <summary>
        /// This is calculation of end point, end is of ELLIPSE type here
        /// </summary>
        /// <param name="Actual">base node in the middle of the base node</param>
        /// <param name="diameter">radital length of the node - radius of the ellipse that represents the node in the net</param>
        /// <param name="Distant">last point of the connector - a point that lastly has been pressed with mouse
        ///   or the last of the midpoints that are not new</param>
        /// <returns>the calculated point for an opposite node (in this case ellipse)</returns>
        private Point GetInterEllipse(Point Actual, Point diameter, Point Distant)
        {
            Point roundPnt;
            // The intersection of the ellipse x²/A²+y²/B²=1 with the line of slope k: x =
            // AB/√(B²+k²A²). Radii 10 and 10 with k=1 give x1 = y1 ≈ 7.07.
            double k = Math.Abs(Actual.Y - Distant.Y) / Math.Abs(Actual.X - Distant.X);
            double A2 = (diameter.X * diameter.X);
            double B2 = (diameter.Y * diameter.Y);
            double k2 = (k * k);
            double x1 = Math.Sqrt((A2 * B2) / (B2 + k2 * A2));
            double y1 = Math.Sqrt((A2 * B2 - x1 * x1 * B2) / A2);

            // When Distant lies inside the intersection box, the node centre is returned instead
            // of a border point.
            if ((Math.Abs(Actual.Y - Distant.Y) > y1) ||
                (Math.Abs(Actual.X - Distant.X) > x1))
            {
                if (Distant.X < Actual.X)
                {
                    if (Distant.Y < Actual.Y)
                    {
                        roundPnt = new Point(Actual.X - x1, Actual.Y - y1);
                    }
                    else if (Distant.Y > Actual.Y)
                    {
                        roundPnt = new Point(Actual.X - x1, Actual.Y + y1);
                    }
                    else
                    {
                        roundPnt = new Point(Actual.X - diameter.X, Actual.Y);
                    }
                }
                else if (Distant.X > Actual.X)
                {
                    if (Distant.Y < Actual.Y)
                    {
                        roundPnt = new Point(Actual.X + x1, Actual.Y - y1);
                    }
                    else if (Distant.Y > Actual.Y)
                    {
                        roundPnt = new Point(Actual.X + x1, Actual.Y + y1);
                    }
                    else
                    {
                        roundPnt = new Point(Actual.X + diameter.X, Actual.Y);
                    }
                }
                else if (Distant.Y < Actual.Y)
                {
                    roundPnt = new Point(Actual.X, Actual.Y - diameter.Y);
                }
                else if (Distant.Y > Actual.Y)
                {
                    roundPnt = new Point(Actual.X, Actual.Y + diameter.Y);
                }
                else
                {
                    roundPnt = new Point(Actual.X, Actual.Y);
                }
            }
            else
            {
                roundPnt = new Point(Actual.X, Actual.Y);
            }
            return roundPnt;
        }

        /// <summary>
        /// This is calculation of end point, end is of RECTANGLE type here
        /// </summary>
        /// <param name="Actual">base node in the middle of the base node</param>
        /// <param name="diameter">horizontal anf vertical length of the node - radital of the ellipse that represents the node in the net</param>
        /// <param name="Distant">last point of the connector - a point that lastly has been pressed with mouse
        ///   or the last of the midpoints that are not new</param>
        /// <returns>the calculated point for an opposite node (in this case rectangle)</returns>
        private Point GetInterRect(Point Actual, Point diameter, Point Distant)
        {
            Point roundPnt;
            // |k| is compared with the half-height/half-width ratio to choose between hitting a
            // vertical side and hitting a horizontal side.
            var k = (Math.Abs(Actual.Y - Distant.Y)) / (Math.Abs(Actual.X - Distant.X));

            if ((Math.Abs(Actual.Y - Distant.Y) > diameter.Y) ||
                (Math.Abs(Actual.X - Distant.X) > diameter.X))
            {
                // Half-sizes 20 and 10 give key 0.5; k=0.25 then meets the left or right side at a
                // y offset of 5.
                double key = diameter.Y / diameter.X;
                if (Distant.X < Actual.X)
                {
                    if (Distant.Y < Actual.Y)
                    {
                        if (k < key)
                        {
                            roundPnt = new Point(Actual.X - diameter.X, Actual.Y - (k * diameter.X));
                        }
                        else { roundPnt = new Point(Actual.X - (1 / k) * diameter.Y, Actual.Y - diameter.Y); }
                    }
                    else if (Distant.Y > Actual.Y)
                    {
                        if (k < key) { roundPnt = new Point(Actual.X - diameter.X, Actual.Y + (k * diameter.X)); }
                        else { roundPnt = new Point(Actual.X - (1 / k) * diameter.Y, Actual.Y + diameter.Y); }
                    }
                    else
                    {
                        roundPnt = new Point(Actual.X - diameter.X, Actual.Y);
                    }
                }
                else if (Distant.X > Actual.X)
                {
                    if (Distant.Y < Actual.Y)
                    {
                        if (k < key)
                        {
                            roundPnt = new Point(Actual.X + diameter.X, Actual.Y - (k * diameter.X));
                        }
                        else { roundPnt = new Point(Actual.X + (1 / k) * diameter.Y, Actual.Y - diameter.Y); }
                    }
                    else if (Distant.Y > Actual.Y)
                    {
                        if (k < key) { roundPnt = new Point(Actual.X + diameter.X, Actual.Y + (k * diameter.X)); }
                        else { roundPnt = new Point(Actual.X + (1 / k) * diameter.Y, Actual.Y + diameter.Y); }
                    }
                    else
                    {
                        roundPnt = new Point(Actual.X + diameter.X, Actual.Y);
                    }
                }
                else if (Distant.Y < Actual.Y)
                {
                    roundPnt = new Point(Actual.X, Actual.Y - diameter.Y);
                }
                else if (Distant.Y > Actual.Y)
                {
                    roundPnt = new Point(Actual.X, Actual.Y + diameter.Y);
                }
                else
                {
                    roundPnt = new Point(Actual.X, Actual.Y);
                }
            }
            else
            {
                roundPnt = new Point(Actual.X, Actual.Y);
            }
            return roundPnt;
        }

    }
}
