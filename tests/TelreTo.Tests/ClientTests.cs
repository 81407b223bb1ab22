/*
 * Drives the client screens end to end through the TestPhone helpers, each test inside its own
 * using block over NewServer and logged in as the same account. Pages are reached by tapping or
 * clicking named controls and toolbar items, and checks wait with Phone.WaitFor where a list must
 * first load or change. The tests cover searching the list, including a search answered out of
 * turn, adding and renaming a client, adding notes and formulas, and a password changed after
 * login ending on the login page.
 */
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
        /// <summary>
        /// Projects the page's ClientRecord items to FirstLast, keeping the order Items gives them,
        /// so the assertions check both which clients show and in what order.
        /// </summary>
        static string[] Names(ClientListPage clients) => Items<ClientRecord>(clients).Select(c => c.FirstLast).ToArray();

        /// <summary>
        /// The shared start for the first three tests: log in, tap buttonClients on the menu and
        /// wait until exactly four names are listed, so later steps begin from the full, loaded
        /// list.
        /// </summary>
        static ClientListPage OpenClients()
        {
            MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
            Tap(Named<Image>(menu, "buttonClients"));
            ClientListPage clients = Page<ClientListPage>();
            Assert.True(Phone.WaitFor(() => Names(clients).Length == 4));
            return clients;
        }

        [Fact]
        public void SearchNarrowsTheList()
        {
            using (var server = NewServer())
            {
                ClientListPage clients = OpenClients();
                // The full list is expected in exactly this order.
                Assert.Equal(new[] { "John Smith", "Maria Gomez", "Olivia O'Neil", "Peter Park" }, Names(clients));

                SearchBar search = Named<SearchBar>(clients, "searchBar");
                // Typing alone, with no search button, is expected to filter, and the lowercase
                // "gom" finding "Gomez" means the match ignores case and need not start the full
                // name.
                Do(() => search.Text = "gom");
                Assert.True(Phone.WaitFor(() => Names(clients).SequenceEqual(new[] { "Maria Gomez" })));

                // The query here is a phone number and the button is pressed as well; only Olivia
                // O'Neil is expected, so the search reaches a field besides the names.
                Do(() => search.Text = "555-0222");
                Do(() => ((ISearchBarController)search).OnSearchButtonPressed());
                Assert.True(Phone.WaitFor(() => Names(clients).SequenceEqual(new[] { "Olivia O'Neil" })));

                // A slower earlier search answered while a newer one runs fills nothing and leaves the page busy.
                SearchAnsweredOutOfTurn(server, clients, "clientlistfiltered", "o", "park", () => Names(clients).Length > 1);
                // The newer "park" search must decide the final list.
                Assert.True(Phone.WaitFor(() => Names(clients).SequenceEqual(new[] { "Peter Park" })));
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
                // On a new client the layoutButtons layout is expected to be hidden.
                Assert.False(Get(() => Named<StackLayout>(add, "layoutButtons").IsVisible));
                Do(() => add.FindByName<Entry>("edtFirstName").Text = "Zoe");
                Toolbar(add, "Save");
                // With only a first name the save is refused with this alert, and the test goes on
                // filling in the same add page.
                WaitForAlert("Alert: A last name is required.");

                Do(() =>
                {
                    // A last name with an apostrophe must come back unchanged in the list.
                    add.FindByName<Entry>("edtLastName").Text = "D'Arcy";
                    add.FindByName<Entry>("edtCellPhone").Text = "555-0999";
                });
                Toolbar(add, "Save");
                // Save is expected to return to the list page, which must then show the new
                // client.
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == clients && Names(clients).Contains("Zoe D'Arcy")));

                Pick<ClientRecord>(clients, c => c.FirstLast == "Zoe D'Arcy");
                ClientEditPage edit = Page<ClientEditPage>();
                // Picking the new row opens its edit page with the saved cell phone filled in.
                Assert.Equal("555-0999", Get(() => Named<Entry>(edit, "edtCellPhone").Text));
                Do(() => edit.FindByName<Entry>("edtFirstName").Text = "Zoey");
                Toolbar(edit, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == clients && Names(clients).Contains("Zoey D'Arcy")));
                // The old name must be gone, so the rename changed the existing record instead of
                // adding a second one.
                Assert.DoesNotContain("Zoe D'Arcy", Names(clients));
            }
        }

        [Fact]
        public void NotesAndFormulasAddedShowInTheirLists()
        {
            using (NewServer())
            {
                ClientListPage clients = OpenClients();
                Pick<ClientRecord>(clients, c => c.FirstLast == "Maria Gomez");
                ClientEditPage client = Page<ClientEditPage>();

                Click(Named<Button>(client, "btnNotes"));
                ClientNotesListPage notes = Page<ClientNotesListPage>();
                // Maria Gomez is expected to start with two notes.
                Assert.True(Phone.WaitFor(() => Items<ClientNoteRecord>(notes).Length == 2));
                Toolbar(notes, "Add");
                ClientEditNotesPage note = Page<ClientEditNotesPage>();
                Toolbar(note, "Save");
                // An empty note is refused with this warning and the note page stays open.
                WaitForAlert("Warning: You must enter a note before saving.");
                Do(() => note.FindByName<Editor>("edtNotes").Text = "Wants a fringe trim, don't go short.");
                Toolbar(note, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == notes && Items<ClientNoteRecord>(notes).Select(n => n.Notes).Contains("Wants a fringe trim, don't go short.")));
                // Popping the notes page goes back to the client's edit page, which the next line
                // looks up again.
                Do(() => notes.Navigation.PopAsync());

                Click(Named<Button>(Page<ClientEditPage>(), "btnFormulas"));
                ClientFormulaListPage formulas = Page<ClientFormulaListPage>();
                // Exactly one formula is expected at the start.
                Assert.True(Phone.WaitFor(() => Items<FormulaRecord>(formulas).Select(f => f.Description).SequenceEqual(new[] { "Root touch-up" })));
                Toolbar(formulas, "Add");
                ClientEditFormulaPage formula = Page<ClientEditFormulaPage>();
                Do(() =>
                {
                    formula.FindByName<Entry>("edtDescription").Text = "Gloss";
                    formula.FindByName<Editor>("edtFormula").Text = "9V + 5 vol, 20 min";
                });
                Toolbar(formula, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == formulas && Items<FormulaRecord>(formulas).Select(f => f.Description).Contains("Gloss")));

                Pick<FormulaRecord>(formulas, f => f.Description == "Gloss");
                ClientEditFormulaPage view = Page<ClientEditFormulaPage>();
                Assert.Equal("9V + 5 vol, 20 min", Get(() => Named<Editor>(view, "edtFormula").Text));
                // An existing formula opens showing its text but with no toolbar items, so it has
                // no Save.
                Assert.Empty(Get(() => view.ToolbarItems));
            }
        }

        [Fact]
        public void LoginErrorOnTheListSendsTheUserBackToLogin()
        {
            using (NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
                // With the stored password changed after login, the request for the clients list
                // is expected to fail with the login error, and the test then expects the login
                // page.
                Settings.gPassword = "changed elsewhere";
                Tap(Named<Image>(menu, "buttonClients"));
                WaitForAlert("Login Error: Your login details could not be verified.");
                Page<LoginPage>();
            }
        }
    }
}
