/*
 * Edits three numeric drawing settings (line thickness, circle radius and arrow size) that are
 * stored in the application's Properties.Settings. The constructor fills the text boxes from the
 * stored values. Save parses all three values and persists them only if every value is a valid
 * number, then closes with DialogResult true. Cancel closes with false and stores nothing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows;
using Application = System.Windows.Application;
using Autodesk.AutoCAD.EditorInput;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace UTMPlusArrow
{
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();

            // The "0.##" format shows at most two decimals and no trailing zeros: 2.5 shows as
            // "2.5", 1.236 as "1.24" and 3.0 as "3".
            txtLineThickness.Text = Properties.Settings.Default.LineThickness.ToString("0.##");
            txtCircleRadius.Text = Properties.Settings.Default.CircleRadius.ToString("0.##");
            txtArrowSize.Text = Properties.Settings.Default.ArrowSize.ToString("0.##");
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The && chain stops at the first failed parse, so a single bad box means no value is
            // saved. Parsing uses the current culture's decimal separator.
            if (double.TryParse(txtLineThickness.Text, out double lineThickness) &&
                double.TryParse(txtCircleRadius.Text, out double circleRadius) &&
                double.TryParse(txtArrowSize.Text, out double arrowSize))
            {
                Properties.Settings.Default.LineThickness = lineThickness;
                Properties.Settings.Default.CircleRadius = circleRadius;
                Properties.Settings.Default.ArrowSize = arrowSize;
                // Save() writes the values so that they persist beyond this session.
                Properties.Settings.Default.Save();

                // This tells the ShowDialog caller that new values were saved.
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show("لطفاً مقادیر عددی معتبر وارد کنید.", "خطا", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
