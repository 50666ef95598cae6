/*
 * Dialog that shows the remaining trial days. On load it fills the message from App.TotalTrialDays
 * when that parses as a positive integer. Update closes it with DialogResult false and OK closes
 * it with true, in each case after the unload animation when one exists.
 */
using LogUtility;

using NetworkScannerToolNew.Localization;
using NetworkScannerToolNew.SharpdeskLicense.Auth;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Globalization;

namespace NetworkScannerToolNew
{
   public partial class TrialInfoWindow : Window
   {
      #region Public Variables

      public bool allowDragging = true;

      #endregion Public Variables

      private bool PaidLicense { get; set; }

      private int TrialPiriod { get; set; }

      private AppID AppId { get; set; }

      #region Constructor

      public TrialInfoWindow()
      {
         InitializeComponent();
      }

      #endregion Constructor

      #region Event Handlers

      private void UpdateBtn_Click(object sender, RoutedEventArgs e)
      {
         // Disabling the button blocks a second click while the animation runs, which would
         // otherwise attach another Completed handler.
         UpdateBtn.IsEnabled = false;
         this.EndDialog(false);
      }

      private void InfoOk_Click(object sender, RoutedEventArgs e)
      {
         InfoOk.IsEnabled = false;
         this.EndDialog(true);
      }

      /// <summary>
      /// With an UnloadAnimation resource, DialogResult is set in Completed so the window closes
      /// only after the animation ends. Without one, it is set at once, which closes a window
      /// opened with ShowDialog.
      /// </summary>
      private void EndDialog(bool result)
      {
         Storyboard unloadAnimation = this.TryFindResource("UnloadAnimation") as Storyboard;
         if (unloadAnimation != null)
         {
            unloadAnimation.Completed += (object sender, EventArgs e) =>
            {
               this.DialogResult = result;
            };
            unloadAnimation.Begin(this);
         }
         else
         {
            this.DialogResult = result;
         }
      }

      private void TitlePanel_MouseDown(object sender, MouseButtonEventArgs e)
      {
         // DragMove throws unless the left button is down, so other buttons are ignored.
         if (e.ChangedButton == MouseButton.Left)
         {
            DragMove();
         }
      }

      private void LicenseInfoDialog_Loaded(object sender, RoutedEventArgs e)
      {
         InitControl();
      }

      #endregion Event Handlers

      #region methods

      private void InitControl()
      {
         try
         {
            string text = App.TotalTrialDays;
            int n;
            if(int.TryParse(text, out n))
            {
               string message1;

               int remainingDays = int.Parse(text);

               // Zero, negative or non-numeric values leave the message block with its XAML
               // default text.
               if(remainingDays > 0)
               {
                  message1 = string.Format(AuthResources.TrialLicenseMessage1, remainingDays.ToString(CultureInfo.CurrentCulture));
                  Message1TxtBlk.Text = message1;
               }
            }
            // Update is enabled even when the message was not set.
            UpdateBtn.IsEnabled = true;
         }
         catch(Exception e)
         {
            Logger.WriteLog(e.Message, "InitControl()");
         }
      }

      #endregion methods
   }
}
