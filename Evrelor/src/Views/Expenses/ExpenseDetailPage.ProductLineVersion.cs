/*
 * Builds the row layout for ExpenseListView in code, binding each row to one list item. After the
 * XAML is loaded, the constructor points ExpenseStackLayout's bindings at the page itself. It then
 * installs a template factory that draws a thin horizontal separator above a 3×3 grid. The left
 * column shows the item's Name, ProQuantityPrice and tax rate. The middle column holds fixed
 * captions. The right column shows TotalPrice, AmountOfTax and TotalPriceWithTax, each followed by
 * a currency symbol.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPage : ContentPage
    {
        public ExpenseDetailPage()
        {
            // Must run first, because ExpenseStackLayout and ExpenseListView are created by the
            // XAML loader and are not available before this call.
            InitializeComponent();

            // Bindings inside this layout resolve against the page's own properties, not against
            // any context inherited from the page.
            ExpenseStackLayout.BindingContext = this;

            // The factory builds a new view tree each time the list creates a cell, so rows never
            // share controls. Bindings below that have no explicit source resolve against that
            // row's item.
            ExpenseListView.ItemTemplate = new DataTemplate(() =>
            {
                Separator sep = new Separator
                {
                    BackgroundColor = Color.LightGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = Separator.SeparatorOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start
                };
                // Zero spacing keeps the separator directly against the grid beneath it.
                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                stackLayout.Children.Add(sep);

                // The first column takes whatever width is left after the fixed 80 and 100 units.
                // All three rows size to their content.
                Grid grid = new Grid
                {
                    Padding = new Thickness(10, 5, 5, 5),
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = new GridLength(100) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    }
                };

                Label labelName = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                labelName.SetBinding(Label.TextProperty, new Binding("Name"));
                // The two numbers are column then row, so the left column is filled from top to
                // bottom.
                grid.Children.Add(labelName, 0, 0);

                Label labelCount = new Label { FontSize = 12 };
                labelCount.SetBinding(Label.TextProperty, new Binding("ProQuantityPrice"));
                labelCount.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(labelCount, 0, 1);

                Label labelTaxRef = new Label { FontSize = 12 };
                // The format allows at most two optional decimals and requires at least one
                // integer digit. In a culture with comma grouping, 19.6 shows as "TVA : 19.6%", 20
                // as "TVA : 20%" and 0 as "TVA : 0%".
                labelTaxRef.SetBinding(Label.TextProperty, new Binding("RateOfTax", stringFormat: "TVA : {0:###,###,###,##0.##}%"));
                labelTaxRef.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(labelTaxRef, 0, 2);

                Label labelTotalTax1 = new Label { FontSize = 12 };
                labelTotalTax1.HorizontalOptions = LayoutOptions.End;
                labelTotalTax1.Text = "Total HT";
                labelTotalTax1.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(labelTotalTax1, 1, 0);

                Label labelTax1 = new Label { FontSize = 12 };
                labelTax1.HorizontalOptions = LayoutOptions.End;
                labelTax1.Text = "TVA";
                labelTax1.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(labelTax1, 1, 1);

                Label labelTotalTax = new Label { FontSize = 12 };
                labelTotalTax.HorizontalOptions = LayoutOptions.End;
                labelTotalTax.Text = "Total TTC";
                labelTotalTax.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(labelTotalTax, 1, 2);

                Label labelValue = new Label { FontSize = 12 };
                labelValue.VerticalOptions = LayoutOptions.Center;
                labelValue.HorizontalOptions = LayoutOptions.End;
                Span spanTotalPrice = new Span();
                // With comma grouping, 1234.567 becomes "1,234.57" and 1500 becomes "1,500",
                // because trailing zero decimals are dropped.
                spanTotalPrice.SetBinding(Span.TextProperty, new Binding("TotalPrice", stringFormat: "{0:###,###,###,##0.##}"));
                Span spanCurrency = new Span();
                // The path "." binds to the source object itself, so this span shows the value
                // AppSettings.CurrencySymbol had when this row was built, not a property of the
                // row's item.
                spanCurrency.SetBinding(Span.TextProperty, new Binding(".", source: AppSettings.CurrencySymbol));
                labelValue.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        spanTotalPrice,
                        spanCurrency
                    },
                };

                // Each amount sits in the same row as its caption in the middle column: TotalPrice
                // goes with "Total HT", AmountOfTax with "TVA", and TotalPriceWithTax with "Total
                // TTC".
                grid.Children.Add(labelValue, 2, 0);

                Label labelValue1 = new Label { FontSize = 12 };
                labelValue1.VerticalOptions = LayoutOptions.Center;
                labelValue1.HorizontalOptions = LayoutOptions.End;
                Span spanAmountOfTax = new Span();
                spanAmountOfTax.SetBinding(Span.TextProperty, new Binding("AmountOfTax", stringFormat: "{0:###,###,###,##0.##}"));
                Span spanCurrency1 = new Span();
                spanCurrency1.SetBinding(Span.TextProperty, new Binding(".", source: AppSettings.CurrencySymbol));
                labelValue1.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        spanAmountOfTax,
                        spanCurrency1
                    },
                };

                grid.Children.Add(labelValue1, 2, 1);

                Label labelValue2 = new Label { FontSize = 12 };
                labelValue2.VerticalOptions = LayoutOptions.Center;
                labelValue2.HorizontalOptions = LayoutOptions.End;
                Span spanTotalPriceWithTax = new Span();
                spanTotalPriceWithTax.SetBinding(Span.TextProperty, new Binding("TotalPriceWithTax", stringFormat: "{0:###,###,###,##0.##}"));
                Span spanCurrency2 = new Span();
                spanCurrency2.SetBinding(Span.TextProperty, new Binding(".", source: AppSettings.CurrencySymbol));
                labelValue2.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        spanTotalPriceWithTax,
                        spanCurrency2
                    }
                };

                grid.Children.Add(labelValue2, 2, 2);
                // The separator was added first, so it renders above the grid in every row,
                // including the first one.
                stackLayout.Children.Add(grid);

                return stackLayout;
            });
        }
    }
}
