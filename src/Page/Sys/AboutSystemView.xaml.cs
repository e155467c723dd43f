/*
 * Builds an about panel in two steps: it loads an image named after the OEM name from the add-in's
 * Resources folder and fits it into a 300 by 90 box, then fills a text block with the product
 * name, the selected branch's version and an edition label.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Quadalor_Common.Definitions;
using Quadalor_Common.Util;
using TortaZa.ViewModels.Presentations.Page.Sys;

namespace TortaZa.Views.Presentations.Page.Sys
{
    /// <summary>
    /// AboutSystemView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutSystemView : UserControl
    {
        public AboutSystemView()
        {
            InitializeComponent();
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            string filePath = Path.Combine(App.AddinPath, "Resources", $"{App.GetOemName()}.png");
            image.UriSource = new System.Uri(filePath);
            image.EndInit();

            // The image's Width and Height are truncated to int to form the System.Drawing.Size
            // that Images.CalculateScale takes.
            Size oldSize = new Size((int)image.Width, (int)image.Height);
            Size newSize = new Size(300, 90);
            Size scaledSize = Images.CalculateScale(oldSize, newSize);
            this.Logo.Source = image;
            this.Logo.Height = scaledSize.Height;
            this.Logo.Width = scaledSize.Width;

            List<string> items = new List<string>();
            items.Add(App.Setting.Systemd.ProductName.Values);
            items.Add(App.Setting.Systemd.Publishment.SelectedUpdateBranch.PublishmentVersion);
            // Only the 通用 branch gets the general label; any other branch is shown as the
            // publishing-industry edition.
            items.Add(App.Setting.Systemd.Publishment.UpdateBranch.GetValues<UpgradeBranches>() == UpgradeBranches.通用 ? "通用版本" : "出版行业版本");
            // The three parts are joined with single spaces, so A, B and C become "A B C".
            txtBlkVersion.Text = string.Join(" ", items);
        }
    }
}
