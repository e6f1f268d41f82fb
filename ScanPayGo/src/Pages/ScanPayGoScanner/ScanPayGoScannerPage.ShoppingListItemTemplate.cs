namespace ScanPayGo.Pages.ScanPayGoScanner {
    using FFImageLoading.Forms;
    using Xamarin.Forms;

    public partial class ScanPayGoScannerPage : ContentPage {

        private DataTemplate CreateScannedItemTemplate()
        {
            // The factory runs once for each created cell, so every item gets its own view tree.
            return new DataTemplate(LoadScannedItemView);
        }

        private View LoadScannedItemView()
        {
            var rootLayout = new Grid
            {
                WidthRequest = 96,
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Column 0 is a one-unit spacer; every child is placed in column 1.
            rootLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            rootLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var mediaImage = new CachedImage
            {
                HeightRequest = 48,
                WidthRequest = 48
            };
            mediaImage.SetBinding(CachedImage.SourceProperty, "Image.StreamURL");

            // Width 72 plus a 12 margin on each side fills the 96-wide root.
            var mediaLayout = new Xamarin.Forms.PancakeView.PancakeView
            {
                HeightRequest = 48,
                WidthRequest = 72,
                Margin = new Thickness(12, 6, 12, 0),
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(26),
                Content = mediaImage
            };
            Grid.SetRow(mediaLayout, 0);
            Grid.SetColumn(mediaLayout, 1);
            rootLayout.Children.Add(mediaLayout);

            var countLabel = new Label
            {
                Style = (Style)FindTemplateResource("CaptionStyle"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            countLabel.SetBinding(Label.TextProperty, new Binding("Quantity", converter: (IValueConverter)FindTemplateResource("DecimalToStringConverter")));

            // Unboxing to Color throws if "BackgroundColor" is in neither resource dictionary.
            var countFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(12, 6, 12, 0),
                Padding = new Thickness(0),
                CornerRadius = 10,
                HeightRequest = 20,
                WidthRequest = 20,
                BorderColor = (Color)FindTemplateResource("BackgroundColor"),
                HasShadow = false,
                Content = countLabel
            };
            // Shares the image's cell and is added after it, so the badge draws over the image at
            // the cell's start corner.
            Grid.SetRow(countFrame, 0);
            Grid.SetColumn(countFrame, 1);
            rootLayout.Children.Add(countFrame);

            // Width 60 plus a 6 margin on each side gives 72, matching the image box.
            var descriptionLabel = new Label
            {
                WidthRequest = 60,
                Margin = new Thickness(6, 0, 6, 6),
                HeightRequest = 40,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 2
            };
            descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumn(descriptionLabel, 1);
            rootLayout.Children.Add(descriptionLabel);

            return rootLayout;
        }

        private object FindTemplateResource(string key)
        {
            // Page resources take precedence over application resources; returns null when neither
            // has the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
