/*
 * Code-behind of a designer whose constructor only loads its XAML.
 */
namespace LanraRo.EasyExcel.Design
{
  public partial class ExtractHyperLinksDesigner
  {
    public ExtractHyperLinksDesigner()
    {
      InitializeComponent();
    }
  }
}
