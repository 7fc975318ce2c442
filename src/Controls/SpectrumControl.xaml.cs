/*
 * Draws a mass spectrum given as an n-by-2 array, with mass in column 0 and abundance in column 1.
 * Each row becomes a red vertical line above a black baseline, topped by a blue mass label.
 * SpectrumData is registered without a change callback, so the picture is rebuilt only when Redraw
 * is called or the control is resized. Redraw records each peak's geometry in peaks. Each label is
 * then centred above its peak in annotation_Loaded, once its size is known, and removed if another
 * peak rises into its span. Gaining focus darkens the border, and a left click takes focus.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace CMDB.Controls
{
    /// <summary>
    /// A simple UserControl for Spectral Viewing
    /// </summary>
    public partial class SpectrumControl : UserControl
    {
        /// <summary>
        /// Defaults to null, in which case Redraw clears the canvas and draws nothing.
        /// </summary>
        public static readonly DependencyProperty SpectrumDataProperty =
            DependencyProperty.Register("SpectrumData", typeof(double[,]), 
            typeof(SpectrumControl), new PropertyMetadata(null));

        public double[,] SpectrumData
        {
            get { return (double[,])this.GetValue(SpectrumDataProperty); }
            set { this.SetValue(SpectrumDataProperty, value); }
        }

        private List<LineGeometry> peaks = new List<LineGeometry>();

        public SpectrumControl()
        {
            InitializeComponent();
            // Without this, the Focus call on a left click would not take focus and the border
            // colour would never change.
            Focusable = true;
            SizeChanged += new SizeChangedEventHandler(SpectrumControl_SizeChanged);
        }

        //------------------------------------------------------------------------------
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            spectrumBorder.BorderBrush = Brushes.DarkBlue;
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            spectrumBorder.BorderBrush = Brushes.LightGray;
            base.OnLostFocus(e);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            Focus();
            base.OnMouseLeftButtonDown(e);
        }
        
        private void SpectrumControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Redraw();
        }

        public void Redraw()
        {
            SpectrumAxisLabel.Visibility = System.Windows.Visibility.Hidden;
            SpectrumCanvas.Children.Clear();
            // Cleared together with the canvas so labels are tested only against the peaks drawn
            // now.
            peaks.Clear();
            if (SpectrumData != null && SpectrumData.GetLength(0) > 0)
            {
                // X-axis
                Line xAxisLine = new Line();
                xAxisLine.Stroke = Brushes.Black;
                xAxisLine.StrokeThickness = 2;
                xAxisLine.X1 = 0.0;
                xAxisLine.Y1 = SpectrumCanvas.ActualHeight;
                xAxisLine.X2 = SpectrumCanvas.ActualWidth;
                xAxisLine.Y2 = SpectrumCanvas.ActualHeight;
                SpectrumCanvas.Children.Add(xAxisLine);

                // The highest mass and abundance over all rows set the horizontal and vertical
                // scales.
                double maxMass = 0.0;
                double maxAbundance = 0.0;
                int total = SpectrumData.GetLength(0);
                for (int i = 0; i < total; ++i)
                {
                    maxMass = Math.Max(SpectrumData[i, 0], maxMass);
                    maxAbundance = Math.Max(SpectrumData[i, 1], maxAbundance);
                }

                double halfWidthPlus = SpectrumCanvas.ActualWidth * 0.05;
                double heightMinus = SpectrumCanvas.ActualHeight * 0.025;
                // Masses are placed relative to the first row's mass, with one mass unit plus a 5%
                // margin on each side: on a 400 by 200 canvas with masses 50 to 98, the margin is
                // 20 and xMultiplier is 360 / 50 = 7.2, so mass 50 sits at 27.2 and mass 98 at
                // 372.8.
                double xMultiplier = (SpectrumCanvas.ActualWidth - halfWidthPlus * 2.0) / ((maxMass - SpectrumData[0, 0]) + 2.0);
                // The tallest peak stops 2.5% below the top: with abundance 1000 on a height of
                // 200, yMultiplier is 0.195 and its tip lands at y = 5.
                double yMultiplier = ((SpectrumCanvas.ActualHeight - heightMinus) / maxAbundance);
                // vertical peaks
                for (int i = 0; i < total; ++i)
                {
                    Line line = new Line();
                    line.Stroke = Brushes.Red;
                    line.StrokeThickness = 1;
                    // X1 and X2 are equal, giving a vertical line from the baseline up to the
                    // abundance height.
                    line.X1 = ((SpectrumData[i, 0] - SpectrumData[0, 0] + 1) * xMultiplier) + halfWidthPlus;
                    line.Y1 = SpectrumCanvas.ActualHeight;
                    line.X2 = ((SpectrumData[i, 0] - SpectrumData[0, 0] + 1) * xMultiplier) + halfWidthPlus;
                    line.Y2 = SpectrumCanvas.ActualHeight - (SpectrumData[i, 1] * yMultiplier);
                    line.IsHitTestVisible = true;
                    SpectrumCanvas.Children.Add(line);
                    // The bounds of each LineGeometry give annotation_Loaded the peak's horizontal
                    // position and its tip as Bounds.Top.
                    peaks.Add(new LineGeometry(new Point(line.X1, line.Y1), new Point(line.X2, line.Y2)));
                }

                for (int i = 0; i < total; ++i)
                {
                    TextBlock block = new TextBlock();
                    block.Background = Brushes.Transparent;
                    block.Foreground = Brushes.Blue;
                    // The mass is rounded to a whole number with invariant formatting, so 77.6
                    // shows as 78.
                    block.Text = String.Format(SpectrumData[i, 0].ToString("F0", System.Globalization.CultureInfo.InvariantCulture));
                    // This puts the label's top-left corner on the peak tip; the label has no size
                    // yet, so centring waits for annotation_Loaded.
                    block.RenderTransform =
                        new TranslateTransform((SpectrumData[i, 0] - SpectrumData[0, 0] + 1) * xMultiplier + halfWidthPlus,
                        SpectrumCanvas.ActualHeight - SpectrumData[i, 1] * yMultiplier);
                    block.IsHitTestVisible = true;
                    block.Loaded += new RoutedEventHandler(annotation_Loaded);
                    SpectrumCanvas.Children.Add(block);
                }

                if (SpectrumCanvas.Children.Count > 0)
                {
                    SpectrumAxisLabel.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Moves the label left by half its width and up by its full height so it sits centred just
        /// above its tip: a 20 by 16 label on a tip at (100, 50) moves to (90, 34).
        /// </summary>
        private void annotation_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock annotation = sender as TextBlock;
            // Placed once: a later Loaded, after the control is shown again, would shift it again.
            annotation.Loaded -= annotation_Loaded;
            double left, top;
            Matrix myRenderRansformMatrix = annotation.RenderTransform.Value;
            left = myRenderRansformMatrix.OffsetX - (annotation.ActualWidth / 2.0);
            top = annotation.RenderTransform.Value.OffsetY - annotation.ActualHeight;
            annotation.RenderTransform = new TranslateTransform(left, top);

            foreach (LineGeometry p in peaks)
            {
                // The strict "<" against the label bottom as first placed, the peak top, means a
                // label's own peak never hides it; any other peak in its horizontal span reaching
                // up to or past that bottom removes it.
                if (p.Bounds.Right >= left &&
                    p.Bounds.Left <= left + annotation.ActualWidth &&
                    p.Bounds.Top < myRenderRansformMatrix.OffsetY)
                {
                    SpectrumCanvas.Children.Remove(annotation);
                    break;
                }
            }
        }
    }
}
