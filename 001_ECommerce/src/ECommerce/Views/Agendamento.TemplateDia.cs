/*
 * Builds, in code, the template for each day card on the scheduling page: a rounded, bordered
 * frame showing the weekday, the date as day and month, and a time picker with an icon at its
 * right edge. Every binding resolves against the card's item, so the tap handler receives the
 * whole item and the picker lists that item's Janelas. Hora holds a single available time.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Model;
using eCommerce.CustomRenderes;
using Plugin.LatestVersion;

namespace eCommerce.Views
{
    public partial class Agendamento : ContentPage
    {
        private DataTemplate CriarTemplateDia()
        {
            // The factory runs once per shown item, so each card gets its own gesture recognizer
            // and picker with freshly attached handlers.
            return new DataTemplate(() =>
            {
                var toque = new TapGestureRecognizer();
                toque.Tapped += TapGestureRecognizer_Tapped_1;
                // The "." path binds the parameter to the item itself, not to one of its
                // properties.
                toque.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var lblDia = new Label
                {
                    TextColor = Color.FromHex("#000000"),
                    FontSize = 25,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lblDia.SetBinding(Label.TextProperty, "DiaDaSemana");

                var lblData = new Label
                {
                    TextColor = Color.FromHex("#555555"),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The format keeps two-digit day and month and drops the year and time.
                lblData.SetBinding(Label.TextProperty, "Data", stringFormat: "{0:dd/MM}");

                var picker = new CustomPicker
                {
                    Title = "Escolha um horário"
                };
                picker.SetBinding(Picker.ItemsSourceProperty, "Janelas");
                // The chosen time is handled when the picker loses focus.
                picker.Unfocused += CustomPicker_Unfocused;
                picker.WidthRequest = 150;
                picker.HeightRequest = 20;
                picker.TextColor = Color.Black;
                picker.FontSize = 14;

                // A page-level CorFundo wins over the app-wide one; if neither exists, or the
                // value is not a Color, this throws.
                var corFundo = Resources.TryGetValue("CorFundo", out var recurso)
                    ? (Color)recurso
                    : (Color)Application.Current.Resources["CorFundo"];

                var icone = new Image
                {
                    WidthRequest = 15,
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        FontFamily = "Solidcon",
                        Glyph = "\uE91A",
                        Color = corFundo,
                        Size = 24
                    }
                };

                var grade = new Grid
                {
                    Padding = new Thickness(0)
                };
                // Both children share the grid's single cell, so the icon, aligned to End,
                // overlays the picker's right side.
                grade.Children.Add(picker);
                grade.Children.Add(icone);

                var pilha = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent
                };
                // The recognizer sits on the whole stack, so the tap area covers the labels as
                // well as the picker row.
                pilha.GestureRecognizers.Add(toque);
                pilha.Children.Add(lblDia);
                pilha.Children.Add(lblData);
                pilha.Children.Add(grade);

                // Clipping keeps the children inside the rounded corners.
                return new Frame
                {
                    IsClippedToBounds = true,
                    WidthRequest = 150,
                    HasShadow = false,
                    BorderColor = Color.LightGray,
                    Padding = new Thickness(10, 0, 10, 0),
                    CornerRadius = 10,
                    Content = pilha
                };
            });
        }

        public class Hora
        {
            public TimeSpan HoraDisponivel { get; set; }
        }
    }
}
