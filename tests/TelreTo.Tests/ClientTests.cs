using System.Collections.Generic;
using System.Linq;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class ClientTests
    {
        static List<string> Shown(ContentPage page, System.Func<object, string> text) =>
            Get(() => (Named<ListView>(page, "ListView").ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(text).ToList());

        static ClientListPage OpenClients()
        {
            MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
            Tap(Named<Image>(menu, "buttonClients"));
            ClientListPage clients = Page<ClientListPage>();
            Assert.True(Phone.WaitFor(() => Shown(clients, o => ((ClientRecord)o).FirstLast).Count == 4));
            return clients;
        }

        static void Pick(ContentPage page, System.Func<object, bool> which) => Do(() =>
        {
            ListView list = page.FindByName<ListView>("ListView");
            list.SelectedItem = list.ItemsSource.Cast<object>().First(which);
        });

        [Fact]
        public void SearchNarrowsTheList()
        {
            using (NewServer())
            {
                ClientListPage clients = OpenClients();
                Assert.Equal(new[] { "John Smith", "Maria Gomez", "Olivia O'Neil", "Peter Park" }, Shown(clients, o => ((ClientRecord)o).FirstLast));

                SearchBar search = Named<SearchBar>(clients, "searchBar");
                Do(() => search.Text = "gom");
                Assert.True(Phone.WaitFor(() => Shown(clients, o => ((ClientRecord)o).FirstLast).SequenceEqual(new[] { "Maria Gomez" })));

                Do(() => search.Text = "555-0222");
                Do(() => ((ISearchBarController)search).OnSearchButtonPressed());
                Assert.True(Phone.WaitFor(() => Shown(clients, o => ((ClientRecord)o).FirstLast).SequenceEqual(new[] { "Olivia O'Neil" })));
            }
        }

        [Fact]
        public void AddedAndEditedClientsShowInTheList()
        {
            using (NewServer())
            {
                ClientListPage clients = OpenClients();
                Toolbar(clients, "Add");
                ClientEditPage add = Page<ClientEditPage>();
                Assert.False(Get(() => Named<StackLayout>(add, "layoutButtons").IsVisible));
                Do(() => add.FindByName<Entry>("edtFirstName").Text = "Zoe");
                Toolbar(add, "Save");
                WaitForAlert("Alert: A last name is required.");

                Do(() =>
                {
                    add.FindByName<Entry>("edtLastName").Text = "D'Arcy";
                    add.FindByName<Entry>("edtCellPhone").Text = "555-0999";
                });
                Toolbar(add, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == clients && Shown(clients, o => ((ClientRecord)o).FirstLast).Contains("Zoe D'Arcy")));

                Pick(clients, o => ((ClientRecord)o).FirstLast == "Zoe D'Arcy");
                ClientEditPage edit = Page<ClientEditPage>();
                Assert.Equal("555-0999", Get(() => Named<Entry>(edit, "edtCellPhone").Text));
                Do(() => edit.FindByName<Entry>("edtFirstName").Text = "Zoey");
                Toolbar(edit, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == clients && Shown(clients, o => ((ClientRecord)o).FirstLast).Contains("Zoey D'Arcy")));
                Assert.DoesNotContain("Zoe D'Arcy", Shown(clients, o => ((ClientRecord)o).FirstLast));
            }
        }

        [Fact]
        public void NotesAndFormulasAddedShowInTheirLists()
        {
            using (NewServer())
            {
                ClientListPage clients = OpenClients();
                Pick(clients, o => ((ClientRecord)o).FirstLast == "Maria Gomez");
                ClientEditPage client = Page<ClientEditPage>();

                Click(Named<Button>(client, "btnNotes"));
                ClientNotesListPage notes = Page<ClientNotesListPage>();
                Assert.True(Phone.WaitFor(() => Shown(notes, o => ((ClientNoteRecord)o).Notes).Count == 2));
                Toolbar(notes, "Add");
                ClientEditNotesPage note = Page<ClientEditNotesPage>();
                Toolbar(note, "Save");
                WaitForAlert("Warning: You must enter a note before saving.");
                Do(() => note.FindByName<Editor>("edtNotes").Text = "Wants a fringe trim, don't go short.");
                Toolbar(note, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == notes && Shown(notes, o => ((ClientNoteRecord)o).Notes).Contains("Wants a fringe trim, don't go short.")));
                Do(() => notes.Navigation.PopAsync());

                Click(Named<Button>(Page<ClientEditPage>(), "btnFormulas"));
                ClientFormulaListPage formulas = Page<ClientFormulaListPage>();
                Assert.True(Phone.WaitFor(() => Shown(formulas, o => ((FormulaRecord)o).Description).SequenceEqual(new[] { "Root touch-up" })));
                Toolbar(formulas, "Add");
                ClientEditFormulaPage formula = Page<ClientEditFormulaPage>();
                Do(() =>
                {
                    formula.FindByName<Entry>("edtDescription").Text = "Gloss";
                    formula.FindByName<Editor>("edtFormula").Text = "9V + 5 vol, 20 min";
                });
                Toolbar(formula, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == formulas && Shown(formulas, o => ((FormulaRecord)o).Description).Contains("Gloss")));

                Pick(formulas, o => ((FormulaRecord)o).Description == "Gloss");
                ClientEditFormulaPage view = Page<ClientEditFormulaPage>();
                Assert.Equal("9V + 5 vol, 20 min", Get(() => Named<Editor>(view, "edtFormula").Text));
                Assert.Empty(Get(() => view.ToolbarItems));
            }
        }

        [Fact]
        public void LoginErrorOnTheListSendsTheUserBackToLogin()
        {
            using (NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
                Settings.gPassword = "changed elsewhere";
                Tap(Named<Image>(menu, "buttonClients"));
                WaitForAlert("Login Error: Your login details could not be verified.");
                Page<LoginPage>();
            }
        }
    }
}
