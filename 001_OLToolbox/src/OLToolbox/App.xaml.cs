using System.Windows;

namespace OLToolbox
{
    // SKELETON: to be completed
    public partial class App : Application
    {
    }
}
