/*
 * Wraps an inner progress bar (prbMain) and a label (lblMain) drawn over it, and shows the bar's
 * value as percentage text with two decimals. Range, value and appearance properties are forwarded
 * to prbMain or lblMain, so when they are reached through this type the control's own properties
 * of the same names are bypassed. The value-change handler works in three steps: it recomputes the
 * label text, forces a layout and a message pump so the text repaints during long work, and can
 * append that text to the tooltip. Size changes clamp the control to at least 30 by 8, then resize
 * the canvas, bar and label to match.
 */
using System;
using System.Windows;
using System.Windows.Media;

using WinForm = System.Windows.Forms;
using WinMedia = System.Windows.Media;

namespace MireRex.WPF.Controls
{
    public partial class PercentageProgressBar
    {
        #region Public Events

        /// <summary>
        /// Handlers are attached directly to prbMain's ValueChanged, so they run when the inner
        /// bar's Value changes and receive prbMain, not this control, as sender.
        /// </summary>
        [System.ComponentModel.Category("Behavior"),
            System.ComponentModel.Description("Occurs when the range value changes.")]
        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add
            {
                prbMain.ValueChanged += value;
            }
            remove
            {
                prbMain.ValueChanged -= value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Forwards to prbMain, so only the bar draws this border and the control's own
        /// BorderThickness stays unchanged. Like the other new members here, it hides the base
        /// property only when accessed through a PercentageProgressBar reference.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the border thickness of the Progress Bar. This is a dependency property.")]
        public new Thickness BorderThickness
        {
            get
            {
                return prbMain.BorderThickness;
            }
            set
            {
                prbMain.BorderThickness = value;
            }
        }

        /// <summary>
        /// Sets prbMain's own DataContext; the label and the control itself keep whatever
        /// DataContext they inherit from the parent.
        /// </summary>
        [System.ComponentModel.Category("Common"),
            System.ComponentModel.Description("Gets or sets the data context for an element when it participates in data binding. This is a dependency property.")]
        public new object DataContext
        {
            get
            {
                return prbMain.DataContext;
            }
            set
            {
                prbMain.DataContext = value;
            }
        }

        /// <summary>
        /// Focus settings here and in FocusVisualStyle apply to prbMain, not to the UserControl
        /// that contains it.
        /// </summary>
        [System.ComponentModel.Category("Other"),
            System.ComponentModel.Description("Gets or sets a value that indicates whether the element can receive focus. This is a dependency property.")]
        public new bool Focusable
        {
            get
            {
                return prbMain.Focusable;
            }
            set
            {
                prbMain.Focusable = value;
            }
        }

        [System.ComponentModel.Category("Other"),
            System.ComponentModel.Description("Gets or sets a property that enables customization of appearance, effects, or other style characteristics that will apply to this element when it captures keyboard focus. This is a dependency property.")]
        public new Style FocusVisualStyle
        {
            get
            {
                return prbMain.FocusVisualStyle;
            }
            set
            {
                prbMain.FocusVisualStyle = value;
            }
        }

        /// <summary>
        /// IsVisible is true only when the label is actually rendered, so this can be false while
        /// LabelVisibility is Visible, for example before the control is shown or when an ancestor
        /// is collapsed.
        /// </summary>
        [System.ComponentModel.Category("Visibility"),
        System.ComponentModel.Description("Gets a value indicating whether the Label is Visible. This is a dependency property.")]
        public bool IsLabelVisible
        {
            get
            {
                return lblMain.IsVisible;
            }
        }

        /// <summary>
        /// Values below 8 become 8, so setting 5 stores 8. NaN is not below 8 and is stored
        /// unchanged. The clamp runs only through this type; a setter reached through a
        /// FrameworkElement reference or HeightProperty writes the base value directly.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the suggested height of the element. This is a dependency property.")]
        public new double Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                if (value < 8)
                    base.Height = 8;
                else
                    base.Height = value;
            }
        }

        /// <summary>
        /// RangeBase coerces Value into [Minimum, Maximum], so changing Maximum or Minimum can move
        /// Value and raise ValueChanged.
        /// </summary>
        [System.ComponentModel.Category("Behavior"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the highest possible System.Windows.Controls.Primitives.RangeBase.Value of the range element. This is a dependency property.")]
        public double Maximum
        {
            get
            {
                return prbMain.Maximum;
            }
            set
            {
                prbMain.Maximum = value;
            }
        }

        [System.ComponentModel.Category("Behavior"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the System.Windows.Controls.Primitives.RangeBase.Minimum possible System.Windows.Controls.Primitives.RangeBase.Value of the range element. This is a dependency property.")]
        public double Minimum
        {
            get
            {
                return prbMain.Minimum;
            }
            set
            {
                prbMain.Minimum = value;
            }
        }

        /// <summary>
        /// Only prbMain's direction changes; lblMain keeps the direction it inherits.
        /// </summary>
        [System.ComponentModel.Category("Other"),
            System.ComponentModel.Description("Gets or sets the direction that text and other user interface (UI) elements flow within any parent element that controls their layout. This is a dependency property.")]
        public new FlowDirection FlowDirection
        {
            get
            {
                return prbMain.FlowDirection;
            }
            set
            {
                prbMain.FlowDirection = value;
            }
        }

        /// <summary>
        /// This and the following Label members each forward to one property of lblMain and leave
        /// the bar unaffected.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets a brush that describes the foreground color of the Label. This is a dependency property.")]
        public new Brush LabelForegroud
        {
            get
            {
                return lblMain.Foreground;
            }
            set
            {
                lblMain.Foreground = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the font style of the Label. This is a dependency property.")]
        public new FontStyle LabelFontStyle
        {
            get
            {
                return lblMain.FontStyle;
            }
            set
            {
                lblMain.FontStyle = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the weight or thickness of the specified font of the Label. This is a dependency property.")]
        public new FontWeight LabelFontWeight
        {
            get
            {
                return lblMain.FontWeight;
            }
            set
            {
                lblMain.FontWeight = value;
            }
        }

        [System.ComponentModel.Category("Visibility"),
            System.ComponentModel.Description("Gets or sets the opacity factor applied to the Label  when it is rendered in the user interface (UI). This is a dependency property.")]
        public new double LabelOpacity
        {
            get
            {
                return lblMain.Opacity;
            }
            set
            {
                lblMain.Opacity = value;
            }
        }

        [System.ComponentModel.Category("Visibility"),
            System.ComponentModel.Description("Gets or sets an opacity mask, as a System.Windows.Media.Brush implementation that is applied to any alpha-channel masking for the rendered content of this element. This is a dependency property.")]
        public new Brush LabelOpacityMask
        {
            get
            {
                return lblMain.OpacityMask;
            }
            set
            {
                lblMain.OpacityMask = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets a property of the Label that enables customization of appearance, effects, or other style characteristics that will apply to this element when it captures keyboard focus. This is a dependency property.")]
        public new Style LabelStyle
        {
            get
            {
                return lblMain.Style;
            }
            set
            {
                lblMain.Style = value;
            }
        }

        /// <summary>
        /// Hiding the label does not stop the percentage from being computed and written to the
        /// tooltip, because OnProgessBarValueChanged never checks visibility.
        /// </summary>
        [System.ComponentModel.Category("Visibility"),
            System.ComponentModel.Description("Gets or sets the Label visibility. This is a dependency property.")]
        public new Visibility LabelVisibility
        {
            get
            {
                return lblMain.Visibility;
            }
            set
            {
                lblMain.Visibility = value;
            }
        }

        /// <summary>
        /// The floors of 8 here and 30 in MinWidth match the smallest size OnSizeChanged accepts.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the minimum height constraint of the element. This is a dependency property.")]
        public new double MinHeight
        {
            get
            {
                return base.MinHeight;
            }
            set
            {
                if (value < 8)
                    base.MinHeight = 8;
                else
                    base.MinHeight = value;
            }
        }

        /// <summary>
        /// Values below 30 become 30, so setting 0 stores 30.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the maximum width constraint of the element. This is a dependency property.")]
        public new double MinWidth
        {
            get
            {
                return base.MinWidth;
            }
            set
            {
                if (value < 30)
                    base.MinWidth = 30;
                else
                    base.MinWidth = value;
            }
        }

        /// <summary>
        /// The ProgressBar members that follow each forward to one property of prbMain and leave
        /// the label unaffected.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets a brush that describes the background of a control. This is a dependency property.")]
        public new Brush ProgressBarBackground
        {
            get
            {
                return prbMain.Background;
            }
            set
            {
                prbMain.Background = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets a brush that describes the border background of a control. This is a \u00A0dependency property.")]
        public new Brush ProgressBarBorderBrush
        {
            get
            {
                return prbMain.BorderBrush;
            }
            set
            {
                prbMain.BorderBrush = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets a brush that describes the foreground color of the Progress Bar. This is a dependency property.")]
        public new Brush ProgressBarForegroud
        {
            get
            {
                return prbMain.Foreground;
            }
            set
            {
                prbMain.Foreground = value;
            }
        }

        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the font style of the Progress Bar. This is a dependency property.")]
        public new Style ProgressBarStyle
        {
            get
            {
                return prbMain.Style;
            }
            set
            {
                prbMain.Style = value;
            }
        }

        /// <summary>
        /// A plain field-backed flag, not a dependency property, so it cannot be a binding target.
        /// It is read on the next value change. When it is on, the first change captures the
        /// current tooltip text, and every later change rewrites the tooltip as that text followed
        /// by the percentage.
        /// </summary>
        [System.ComponentModel.Category("Other"),
            System.ComponentModel.Description("Adds the Percentage on the tool tip. Note: the Original Tool Tip must be a string value.")]
        public bool ShowPercentageOnToolTip
        {
            get
            {
                return _showPercentageOnToolTip;
            }
            set
            {
                _showPercentageOnToolTip = value;
            }
        }

        /// <summary>
        /// Passes straight to the control's own ToolTip, which OnProgessBarValueChanged may replace
        /// with a ToolTip object.
        /// </summary>
        [System.ComponentModel.Category("Other"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the tool-tip object that is displayed for this element in the user interface (UI). This is a dependency property.")]
        public new object ToolTip
        {
            get
            {
                return base.ToolTip;
            }
            set
            {
                base.ToolTip = value;
            }
        }

        /// <summary>
        /// Assigning the value the bar already holds raises no ValueChanged, so the label keeps its
        /// previous text.
        /// </summary>
        [System.ComponentModel.Category("Behavior"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the current magnitude of the range control. This is a dependency property.")]
        public double Value
        {
            get
            {
                return prbMain.Value;
            }
            set
            {
                prbMain.Value = value;
            }
        }

        /// <summary>
        /// Values below 30 become 30, so setting 12 stores 30. NaN passes the test and is stored,
        /// and OnSizeChanged then replaces it with 30.
        /// </summary>
        [System.ComponentModel.Category("Appearance"),
            System.ComponentModel.Bindable(true),
            System.ComponentModel.Description("Gets or sets the width of the element. This is a dependency property.")]
        public new double Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                if (value < 30)
                    base.Width = 30;
                else
                    base.Width = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pumps pending window messages on the calling thread through WinForms, so the newly set
        /// label text can paint even while the caller keeps the UI thread busy in a loop. Other
        /// queued input and handlers can run inside this call, and any exception from the pump is
        /// discarded here.
        /// </summary>
        private void DoEvents()
        {
            try
            {
                WinForm.Application.DoEvents();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The label gets the higher Z-index so it is drawn above the bar; this only has an effect
        /// while both share a Panel parent.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.Panel.SetZIndex(prbMain, 0);
                System.Windows.Controls.Panel.SetZIndex(lblMain, 1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Works in order: capture the original tooltip once, compute the label text, then rebuild
        /// the tooltip from the captured text plus the label.
        /// </summary>
        private void OnProgessBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (ShowPercentageOnToolTip)
                {
                    // The capture happens once and is never cleared here. A ToolTip object
                    // assigned later gets its content replaced with the old captured text plus the
                    // percentage, while a string assigned later is left as is.
                    if (_originalToolTip == null)
                    {
                        // With no tooltip, an empty original is kept and a fresh ToolTip holder is
                        // installed, so the rewrite at the end yields just the percentage, e.g.
                        // "12.50%" after Trim.
                        if (ToolTip == null)
                        {
                            _originalToolTip = new System.Windows.Controls.ToolTip
                            {
                                Content = ""
                            };

                            ToolTip = new System.Windows.Controls.ToolTip
                            {
                                Content = ""
                            };
                        }
                        else if (ToolTip.GetType() == typeof(System.Windows.Controls.ToolTip))
                        {
                            // An existing ToolTip object stays in place; only its content text is
                            // copied as the original.
                            _originalToolTip = new System.Windows.Controls.ToolTip
                            {
                                Content = ((System.Windows.Controls.ToolTip)ToolTip).Content.ToString()
                            };
                        }
                        else if (ToolTip.GetType() == typeof(string))
                        {
                            // A string tooltip is copied as the original and then replaced with a
                            // ToolTip object, because the rewrite at the end only updates ToolTip
                            // objects. Any other tooltip type leaves _originalToolTip null, so the
                            // capture is retried on every change and that tooltip is never
                            // rewritten.
                            _originalToolTip = new System.Windows.Controls.ToolTip
                            {
                                Content = ToolTip.ToString()
                            };

                            ToolTip = new System.Windows.Controls.ToolTip
                            {
                                Content = ToolTip.ToString()
                            };
                        }
                    }
                }

                // The percentage is Value*100/Maximum and ignores Minimum. Value 25 with Maximum
                // 200 gives "12.50%", and Minimum 50, Maximum 150, Value 100 gives "66.67%". The
                // text uses the current culture's decimal separator.
                if (prbMain.Value > prbMain.Minimum)
                {
                    if (prbMain.Maximum > 0)
                    {
                        lblMain.Content = string.Format("{0:0.00}%", (prbMain.Value * 100) / prbMain.Maximum);
                        // UpdateLayout measures the label with its new text before DoEvents lets
                        // it paint.
                        lblMain.UpdateLayout();
                        DoEvents();
                    }
                    else if (prbMain.Maximum == prbMain.Value)
                    {
                        // Reached when Value exceeds Minimum but Maximum is 0 or negative, so the
                        // division is skipped. Only a Value equal to Maximum shows 100.00%;
                        // anything else falls to 0.00%.
                        lblMain.Content = string.Format("{0:0.00}%", 100);
                        lblMain.UpdateLayout();
                        DoEvents();
                    }
                    else
                    {
                        lblMain.Content = string.Format("{0:0.00}%", 0);
                        lblMain.UpdateLayout();
                        DoEvents();
                    }
                }
                else
                {
                    // At or below Minimum the bar reads 0.00%, except when Value also equals
                    // Maximum (Minimum, Maximum and Value all equal), which reads 100.00%.
                    if (prbMain.Value != prbMain.Maximum)
                    {
                        lblMain.Content = string.Format("{0:0.00}%", 0);
                        lblMain.UpdateLayout();
                        DoEvents();
                    }
                    else
                    {
                        lblMain.Content = string.Format("{0:0.00}%", 100);
                        lblMain.UpdateLayout();
                        DoEvents();
                    }
                }

                if (ShowPercentageOnToolTip)
                {
                    // Only a ToolTip object is rewritten: its content becomes the captured
                    // original text, a space and the label text, trimmed, e.g. "Loading 45.00%".
                    if (ToolTip.GetType() == typeof(System.Windows.Controls.ToolTip))
                    {
                        ((System.Windows.Controls.ToolTip)ToolTip).Content = string.Format("{0} {1}", ((System.Windows.Controls.ToolTip)_originalToolTip).Content.ToString(), lblMain.Content.ToString()).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Keeps the canvas, bar and label the same size as the control and scales the label font
        /// to the height.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Width is NaN when no explicit width was set. The control then falls back to a
                // fixed 30 by 8 size, with font size 6 in a label 16 high. If assigning Width here
                // raises SizeChanged again, the next pass takes the else branch because Width is
                // no longer NaN.
                if (Width.ToString() == "NaN")
                {
                    Width = 30;
                    Height = 8;
                    cnvMain.Width = 30;
                    cnvMain.Height = 8;
                    prbMain.Width = 30;
                    prbMain.Height = 8;
                    lblMain.Width = 30;
                    lblMain.FontSize = 6;
                    lblMain.Height = 16;
                }
                else
                {
                    // A width or height that reached the base value without the setters' clamp is
                    // corrected here, and a NaN Height becomes 8.
                    if (Width < 30)
                        Width = 30;
                    if (double.IsNaN(Height) || Height < 8)
                        Height = 8;

                    cnvMain.Width = Width;
                    cnvMain.Height = Height;
                    prbMain.Width = Width;
                    prbMain.Height = Height;
                    lblMain.Width = Width;
                    // The font size tracks the height minus 2, so Height 20 gives 18. At the
                    // minimum height of 8 it is 6, matching the NaN branch.
                    lblMain.FontSize = Height - 2;
                    lblMain.Height = Height;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
