/*
 * Designer code-behind whose file button lets the user pick a PowerPoint file and stores its path
 * in the activity's PptFile argument.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace LanraRo.EasyExcel.Design
{
  /// <summary>
  /// Interaction logic for PowerPointSelection.xaml
  /// </summary>
  public partial class PowerPointSelection
  {
    public PowerPointSelection()
    {
      InitializeComponent();
    }

    private void btnFile_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

      dialog.Title = @"Open PowerPiont File";
      // The single *.pp* pattern matches any extension beginning with .pp, such as .ppt, .pptx and
      // .ppsx.
      dialog.Filter = "All PowerPoint Presentations|*.pp*";
      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // The chosen path is stored as a literal InArgument<string>, replacing any earlier PptFile
        // value. Cancel leaves it as it was.
        ModelItem.Properties[@"PptFile"].SetValue(new System.Activities.InArgument<string>(dialog.FileName));
      }
    }
  }
}
