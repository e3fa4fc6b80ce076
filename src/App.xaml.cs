using System.Windows;

namespace Postbook
{
    public partial class App : Application
    {
    }
}
