using System.Windows;

namespace RunMemtest
{
    public partial class App : Application
    {
    }
}
