/*
 * Its constructor only loads the markup-defined content through InitializeComponent.
 */
namespace TelreTo
{
    public partial class AppShell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
