namespace Dorrinex.App.DravaZo.Steuern.EGF
{
   /// <summary>
   /// The EGF print settings page: the print page of LSt under the name the EGF factory uses.
   /// </summary>
   public class PrintV2 : LSt.Print
   {
      public PrintV2(string propertyPageKey) : base(propertyPageKey)
      {
      }
   }
}
