  /*
   * Plain property bags: one pairs a DataTable and caption with an array of column settings, and
   * each setting holds a header, a WPF horizontal alignment and an integer width.
   */
  using System.Windows;
  
  namespace Modules.Core
  {
    public class PdfDataSource
    {
      public System.Data.DataTable DataTable { get; set; }
      public string Caption { get; set; }
      public ColumnProperty[] ColumnsProperties { get; set; }
    }
    
    public class ColumnProperty
    {
      public string Header { get; set; }
  
      public HorizontalAlignment Alignment { get; set; }
  
      public int Width { get; set; }
    }
  }
