/*
 * Builds in code the visual tree for a page template: a two-row grid with a fixed header and a
 * content area whose white frame hosts a ContentPresenter. The root takes the templated parent's
 * BindingContext, so every binding below resolves against that context's header, search and
 * command properties. IsSearchVisible drives both header states (a centred title with a search
 * button, or a search box) and which content heading shows. Each Resources key must exist in the
 * application's resource dictionary, or the lookup throws when the method runs.
 */
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace TelreTo {
    public partial class App : Application {
        /// <summary>
        /// Each call builds a fresh tree, so no element is shared between uses; the result is the
        /// root Grid, typed as object.
        /// </summary>
        internal object LoadDataTemplate() {
            var pageGrid = new Grid {
                RowSpacing = 0,
                BackgroundColor = (Color)Resources["PageBackgroundColor"],
                RowDefinitions = {
                    new RowDefinition {
                        // The header row is fixed at 56 units; the second, star-sized row gives
                        // the rest of the height to the content.
                        Height = new GridLength(56)
                    },
                    new RowDefinition()
                }
            };
            // Without this TemplateBinding, the plain Bindings on the descendants would have no
            // link to the templated control's context.
            pageGrid.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

            var headerGrid = new Grid {
                ColumnSpacing = 10,
                BackgroundColor = (Color)Resources["HeaderBackgroundColor"],
                ColumnDefinitions = {
                    new ColumnDefinition {
                        // Auto, star and Auto columns put the back button on the left, the search
                        // box in the middle and the search button on the right.
                        Width = GridLength.Auto
                    },
                    new ColumnDefinition(),
                    new ColumnDefinition {
                        Width = GridLength.Auto
                    }
                }
            };
            Grid.SetRow(headerGrid, 0);

            var backButton = new RadButton {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Resources["HeaderButtonStyle"],
                Text = (string)Resources["BackIconText"]
            };
            Grid.SetColumn(backButton, 0);
            // The fallback keeps the back button hidden when IsBackVisible cannot be resolved on
            // the context.
            backButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBackVisible") {
                FallbackValue = "False"
            });
            backButton.SetBinding(Button.CommandProperty, new Binding("BackCommand"));
            headerGrid.Children.Add(backButton);

            var titleLayout = new StackLayout {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleLayout, 0);
            // Spanning all three columns centres the title across the whole header width, not just
            // the middle column.
            Grid.SetColumnSpan(titleLayout, 3);
            // Shown only while search is off, through the inverting converter; the True fallback
            // shows the title when the path cannot be resolved.
            titleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible") {
                Converter = (IValueConverter)Resources["InvertedBooleanConverter"],
                FallbackValue = "True"
            });

            var headerIcon = new Image {
                VerticalOptions = LayoutOptions.Center
            };
            // HeaderIcon is passed through ImageSourceConverter before it reaches Image.Source.
            headerIcon.SetBinding(Image.SourceProperty, new Binding("HeaderIcon") {
                Converter = (IValueConverter)Resources["ImageSourceConverter"]
            });
            titleLayout.Children.Add(headerIcon);

            var headerTitle = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Resources["HeaderTextStyle"]
            };
            headerTitle.SetBinding(Label.TextProperty, new Binding("HeaderTitle"));
            titleLayout.Children.Add(headerTitle);
            headerGrid.Children.Add(titleLayout);

            var searchGrid = new Grid {
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = GridLength.Auto
                    },
                    new ColumnDefinition(),
                    new ColumnDefinition {
                        Width = GridLength.Auto
                    }
                }
            };
            // The search box takes only the middle column, so the back button's column stays free
            // while searching.
            Grid.SetColumn(searchGrid, 1);
            // This is the opposite of the title's condition, so the search box and the title take
            // turns in the header.
            searchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible") {
                FallbackValue = "False"
            });

            var searchBackground = new Frame {
                Margin = new Thickness(0, 10),
                CornerRadius = 10,
                HasShadow = false,
                BackgroundColor = (Color)Resources["SearchBackgroundColor"]
            };
            Grid.SetColumn(searchBackground, 0);
            // Spanning all three inner columns and being added first, the rounded frame draws
            // behind the icon, the entry and the clear button.
            Grid.SetColumnSpan(searchBackground, 3);
            searchGrid.Children.Add(searchBackground);

            var searchIcon = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Resources["IconTextStyle"],
                Text = (string)Resources["SearchIconText"]
            };
            Grid.SetColumn(searchIcon, 0);
            searchGrid.Children.Add(searchIcon);

            var searchEntry = new RadEntry {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                WatermarkText = "Search here",
                Style = (Style)Resources["SearchEntryStyle"]
            };
            Grid.SetColumn(searchEntry, 1);
            searchEntry.SetBinding(RadEntry.TextProperty, new Binding("SearchText"));
            searchGrid.Children.Add(searchEntry);

            var clearButton = new RadButton {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Resources["IconButtonStyle"],
                Text = (string)Resources["ClearIconText"]
            };
            Grid.SetColumn(clearButton, 2);
            // The clear button runs CancelCommand, not a command that only empties SearchText.
            clearButton.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
            searchGrid.Children.Add(clearButton);
            headerGrid.Children.Add(searchGrid);

            var searchButton = new RadButton {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Resources["HeaderButtonStyle"],
                Text = (string)Resources["SearchIconText"]
            };
            // This shares column 2 with nothing else; it reuses the magnifier glyph shown inside
            // the search box.
            Grid.SetColumn(searchButton, 2);
            // It is hidden while the search box is open, because the search box replaces it.
            searchButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible") {
                Converter = (IValueConverter)Resources["InvertedBooleanConverter"],
                FallbackValue = "True"
            });
            searchButton.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
            headerGrid.Children.Add(searchButton);
            pageGrid.Children.Add(headerGrid);

            var contentGrid = new Grid {
                Margin = new Thickness(10),
                RowSpacing = 10,
                RowDefinitions = {
                    new RowDefinition {
                        // The Auto row sizes to the heading, and the star row gives the remaining
                        // height to the framed content.
                        Height = GridLength.Auto
                    },
                    new RowDefinition()
                }
            };
            Grid.SetRow(contentGrid, 1);

            var examplesTitle = new Label {
                Margin = new Thickness(0, 15),
                Style = (Style)Resources["TitleTextStyle"],
                Text = "Examples"
            };
            Grid.SetRow(examplesTitle, 0);
            // Both headings sit in row 0 and are bound to opposite sides of IsSearchVisible, so
            // they swap rather than stack.
            examplesTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible") {
                Converter = (IValueConverter)Resources["InvertedBooleanConverter"],
                FallbackValue = "True"
            });
            contentGrid.Children.Add(examplesTitle);

            var searchResultsTitle = new Label {
                Margin = new Thickness(0, 15),
                Style = (Style)Resources["TitleTextStyle"],
                Text = "Search Results"
            };
            Grid.SetRow(searchResultsTitle, 0);
            // The False fallback keeps "Search Results" hidden when the flag cannot be resolved,
            // leaving "Examples" visible.
            searchResultsTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchVisible") {
                FallbackValue = "False"
            });
            contentGrid.Children.Add(searchResultsTitle);

            var contentFrame = new Frame {
                Padding = new Thickness(5),
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = Color.White,
                Content = new ContentPresenter()
            };
            Grid.SetRow(contentFrame, 1);
            contentGrid.Children.Add(contentFrame);
            pageGrid.Children.Add(contentGrid);

            // The caller gets back only the root; the nested elements are reachable through its
            // Children.
            return pageGrid;
        }
    }
}
