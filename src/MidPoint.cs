using System.Windows;

namespace BrileTix
{
    /// <summary>
    /// class used to create "flexibilities",
    /// which represent different shape of a connector from PATH previous
    /// </summary>
   public class MidPoint : DiagramObject
   {
       private Point _location;
       private string _colour;
       
       #region Properties
       public override string Colour
       {
           get { return _colour; }
           set
           {
               _colour = value;
               OnPropertyChanged("Colour");
           }
       }
       public override Point Location
       {
           get { return _location; }
           set
           {
               _location = value;
               OnPropertyChanged("Location");
           }
       }
       /// <summary>
       /// Fixed 10 by 10 handle size regardless of the connector's thickness.
       /// </summary>
       public Vector Size { get { return new Vector(10, 10); } }
       #endregion
   }
}
