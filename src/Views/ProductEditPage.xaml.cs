/*
 * Shows one product's identifier, description and price in entry fields. The parameterless
 * constructor starts from an empty record, while the other fills the fields from the record it is
 * given. Cancel leaves the page by popping it.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductEditPage : ContentPage
    {
        /// <summary>
        /// Holds the record the page shows, and stays null when null is passed in.
        /// </summary>
        private ProductRecord ProductInfo;

        public ProductEditPage()
        {
            InitializeComponent();
            ProductInfo = new ProductRecord();
        }

        public ProductEditPage(ProductRecord productRecord)
        {
            InitializeComponent();
            ProductInfo = productRecord;
            // With a null record, the title and fields keep whatever the XAML sets.
            if (ProductInfo != null)
            {
                Title = "Product Details";
                edtProductId.Text = ProductInfo.InventoryShort;
                edtDescription.Text = ProductInfo.Description;
                edtPrice.Text = ProductInfo.Price;
            }
        }

        async void Cancel_Clicked(object sender, System.EventArgs e)
        {
            // The product list pushes this page onto the navigation stack, so it is popped from
            // there.
            await Navigation.PopAsync();
        }
    }
}
