/*
 * Designer code-behind whose file button stores a picked workbook path in the activity's FilePath
 * argument.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace LanraRo.EasyExcel.Design
{
  /// <summary>
  /// Interaction logic for ExcelSelectionDesigner.xaml
  /// </summary>
  public partial class ExcelSelectionDesigner
  {
    public ExcelSelectionDesigner()
    {
      InitializeComponent();
    }

    private void btnFile_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

      dialog.Title = @"Open XLSX File";
      // The *.xl* pattern covers every extension starting with .xl, including the two listed after
      // it.
      dialog.Filter = "Excel Files|*.xl*;*.xlsx;*.xlsm";
      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // The path is wrapped as a literal InArgument<string>, so it overwrites any earlier value
        // or expression. Cancelling the dialog sets nothing.
        ModelItem.Properties[@"FilePath"].SetValue(new System.Activities.InArgument<string>(dialog.FileName));
      }
    }
  }
}
