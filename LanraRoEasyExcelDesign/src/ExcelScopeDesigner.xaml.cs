/*
 * Code-behind for an Excel scope activity's designer. Its file button lets the user pick a
 * workbook, and the chosen path goes into the activity's FilePath argument as a fixed string.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace LanraRo.EasyExcel.Design
{
  /// <summary>
  /// Interaction logic for ExcelScopeDesigner.xaml
  /// </summary>
  public partial class ExcelScopeDesigner
  {
    public ExcelScopeDesigner()
    {
      InitializeComponent();
    }

    private void btnFile_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

      dialog.Title = @"Open XLSX File";
      // The first pattern, *.xl*, already matches .xlsx and .xlsm, so the other two patterns add
      // no further files.
      dialog.Filter = "Excel Files|*.xl*;*.xlsx;*.xlsm";
      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // This replaces any expression already bound to FilePath. On Cancel, the property is left
        // unchanged.
        ModelItem.Properties[@"FilePath"].SetValue(new System.Activities.InArgument<string>(dialog.FileName));
      }
    }
  }
}
