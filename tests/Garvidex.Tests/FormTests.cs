using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Garvidex.Tests
{
    public class FormTests
    {
        private static T Mezo<T>(object form, string nev)
        {
            return (T)form.GetType().GetField(nev, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void MainWindowOpensOnTheStartScreen()
        {
            using (BaseForm form = new BaseForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.True(Mezo<Panel>(form, "panelStart").Visible);
                Assert.False(Mezo<Panel>(form, "panelImport").Visible);
                Assert.StartsWith("Verzió: 1.0.0.0", Mezo<Label>(form, "labelFooter").Text);
                Assert.NotNull(Mezo<object>(form, "bw"));
                form.Close();
            }
        }
    }
}
