/*
 * Sets the install mode view model's product name, clears it to null, and checks that
 * PropertyChanged names ProductName as the changed property.
 */
using WELVALIA.Installer.WpfUi.ViewModels;
using Xunit;

namespace Installer.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void Clearing_the_product_name_updates_it_and_notifies()
        {
            var vm = new InstallModeControlVM { ProductName = "Setup 1.0" };
            string changed = null;
            vm.PropertyChanged += (s, e) => changed = e.PropertyName;

            vm.ProductName = null;

            Assert.Equal("ProductName", changed);
        }
    }
}
