/*
 * Draws one output task as a card, done entirely in its Paint handler rather than with child
 * controls. Each repaint lays down a themed background and border, then optional hover and
 * selection fills. It then draws an icon, the name and rule, and target and timing text that
 * depend on whether the task is an HDD, localhost or FTP task, and ends with a strip of status
 * icons. Colors come from the active DevExpress SVG palette, with fixed RGB fallbacks. Setting
 * IsHover or IsSelected invalidates the control, so the owner only flips the flags and the next
 * paint shows them.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Controls.OutputTaskControls
{
    public class OutputTaskViewControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Assigned only in the constructor, before the Paint handler is attached; each repaint
        /// reads the task's current fields, so changes to the task appear after the next
        /// Invalidate.
        /// </summary>
        public OutputTask Task { get; private set; }

        private bool _isHover = false;
        /// <summary>
        /// Invalidate makes the change show on the next paint, and assigning the same value still
        /// repaints.
        /// </summary>
        public bool IsHover
        {
            get => _isHover;
            set
            {
                _isHover = value;
                Invalidate();
            }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                Invalidate();
            }
        }

        public OutputTaskViewControl(OutputTask outputTask)
        {
            Task = outputTask;
            InitializeComponent();
            this.Paint += new PaintEventHandler(OutputTaskViewControlPaint);
        }

        private void OutputTaskViewControlPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // One pixel smaller than the client area because DrawRectangle also covers the right
            // and bottom edge pixels; at the default 600x105 size this rectangle is 599x104.
            Rectangle borderRect = new Rectangle(0, 0, Width - 1, Height - 1);

            var skin = CommonSkins.GetSkin(UserLookAndFeel.Default);
            // The skin and the palette may each be null; the lookups below then fall back to fixed
            // colors, or to ForeColor for text.
            SvgPalette svgPalette = skin?.CustomSvgPalettes[UserLookAndFeel.Default.ActiveSvgPaletteName];

            Color backColor = Color.FromArgb(70, 160, 236);
            if (svgPalette?["Paint High"] != null)
            {
                backColor = svgPalette["Paint High"].Value;
            }

            using (SolidBrush baseBrush = new SolidBrush(backColor))
            {
                g.FillRectangle(baseBrush, borderRect);
            }

            Color borderColor = Color.FromArgb(64, 64, 64);
            if (svgPalette?["Paint High"] != null)
            {
                borderColor = svgPalette["Brush Major"].Value;
            }

            using (Pen borderPen = new Pen(borderColor, 1))
            {
                g.DrawRectangle(borderPen, borderRect);
            }

            // Hover and selection fills are drawn over the base fill and border, and selection is
            // painted after hover, so a card that is both hovered and selected shows the selection
            // color on top.
            if (_isHover)
            {
                Color color = Color.FromArgb(232, 233, 237);
                if (svgPalette?["Accent Paint Light"] != null)
                {
                    color = svgPalette["Accent Paint Light"].Value;
                }

                using (SolidBrush accentBrush = new SolidBrush(color))
                {
                    g.FillRectangle(accentBrush, borderRect);
                }
            }

            // Like hover, both branches keep the default color when the palette or color is missing.
            if (_isSelected)
            {
                Color selectedBackColor = Color.FromArgb(200, 202, 205);
                if (ThemeManager.ThemeVariables.IsDarkMode)
                {
                    selectedBackColor = svgPalette?["Paint Shadow"]?.Value ?? selectedBackColor;
                }
                else
                {
                    selectedBackColor = svgPalette?["Accent Paint"]?.Value ?? selectedBackColor;
                }

                using (SolidBrush accentBrush = new SolidBrush(selectedBackColor))
                {
                    g.FillRectangle(accentBrush, borderRect);
                }
            }

            // These are independent ifs, so for a task matching more than one type the last match
            // wins, and a task of none of these types gets no icon.
            Image image = null;
            if (Task is OutputTaskHDD)
            {
                image = Resources.OutputControl_HardDisc;
            }
            if (Task is OutputTaskLocalhost)
            {
                image = Resources.OutputControl_Localhost;
            }
            if (Task is OutputTaskFtp)
            {
                image = Resources.OutputControl_Ftp;
            }

            if (image != null)
            {
                // Centers a 32x32 icon vertically: at the default height of 105 its top is (105 -
                // 32) / 2 = 36.
                g.DrawImage(image, 24, (Height - 32) / 2, 32, 32);
            }

            Font font = new Font("Tahoma", 8f);

            System.Drawing.Brush brFore, brBack;

            Color foreColor = svgPalette?["Brush High"]?.Value ?? ForeColor;

            // Both names refer to one brush, so captions and values share the text color taken
            // from the palette's Brush High or from ForeColor.
            brFore = brBack = new SolidBrush(foreColor); ;

            Font font8B = new Font("Tahoma", 8f, FontStyle.Bold);

            // Text grid: a row height lb of 15 below top = 10 gives rows at y 10, 25, 40 and 55.
            // Captions start at x 80 and values at x 140, clipped to a box Width - 150 wide, which
            // is 450 at the default width.
            int lb = 15;
            int lg = 80;
            int rg = 140;
            int top = 10;
            int y1 = top + lb;
            int y2 = top + lb * 2;
            int y3 = top + lb * 3;

            string str1 = ProxyChecker2StringResources.название;
            string str2 = Task.Name;
            g.DrawString(str1, font, brBack, lg, top);
            g.DrawString(str2, font8B, brFore, new Rectangle(rg, top, Width - rg - 10, lb));

            string str3 = ProxyChecker2StringResources.правило86fba715_9877_4f30_8316_f0436f93d596;
            string str4 = Task.RuleName;
            g.DrawString(str3, font, brBack, lg, y1);
            g.DrawString(str4, font8B, brFore, new Rectangle(rg, y1, Width - rg - 10, lb));

            // These stay empty for other task types, so the third row then draws nothing visible.
            string str5 = string.Empty;
            string str6 = string.Empty;

            var hddTask = Task as OutputTaskHDD;
            if (hddTask != null)
            {
                str5 = ProxyChecker2StringResources.путь_;
                str6 = hddTask.Path;
            }

            OutputTaskLocalhost locToSave = Task as OutputTaskLocalhost;
            if (locToSave != null)
            {
                str5 = ProxyChecker2StringResources.адрес5666eb06_5a69_45da_9317_c00d8fb550b4;
                str6 = locToSave.Address;
            }

            OutputTaskFtp ftpTask = Task as OutputTaskFtp;
            if (ftpTask != null)
            {
                str5 = ProxyChecker2StringResources.серверb42cc755_23d8_4cfe_8010_7d2bf6a2a8ec;
                str6 = ftpTask.Server + ":" + ftpTask.Port;
            }

            g.DrawString(str5, font, brBack, lg, y2);
            g.DrawString(str6, font, brBack, new Rectangle(rg, y2, Width - rg - 10, lb));

            OutputTaskHDD outputTaskHDD = Task as OutputTaskHDD;
            if (outputTaskHDD != null)
            {
                // The time until the next run is the last run plus the interval minus now. An
                // overdue task is clamped to zero, because adding a negative span to new
                // DateTime() would throw.
                TimeSpan remainingTime = Task.LastWorkedTime + outputTaskHDD.Interval - DateTime.Now;
                if (remainingTime < TimeSpan.Zero)
                {
                    remainingTime = new TimeSpan();
                }

                string str5r = ProxyChecker2StringResources.до_следующего_выполнения;
                // Adding the span to new DateTime() and formatting it as HH:mm:ss shows it as a
                // clock. For example, 90 seconds gives 00:01:30, but a span of a day or more loses
                // its days, so 25 hours shows 01:00:00.
                var str6r = new DateTime().Add(remainingTime).ToString("HH:mm:ss");

                g.DrawString(str5r, font, brBack, lg, y3);
                g.DrawString(str6r, font, brBack, rg + 100, y3);
            }

            if (Task is OutputTaskLocalhost)
            {
                string str5r = ProxyChecker2StringResources.время_последнего_взятия;
                // Localhost tasks show the clock time of their last run instead of a countdown.
                var str6r = Task.LastWorkedTime.ToString("HH:mm:ss");

                g.DrawString(str5r, font, brBack, lg, y3);
                g.DrawString(str6r, font, brBack, rg + 100, y3);
            }

            OutputTaskFtp outputTaskFTP = Task as OutputTaskFtp;
            if (outputTaskFTP != null)
            {
                TimeSpan remainingTime = Task.LastWorkedTime + outputTaskFTP.Interval - DateTime.Now;
                if (remainingTime < TimeSpan.Zero)
                {
                    remainingTime = new TimeSpan();
                }

                string str5r = ProxyChecker2StringResources.до_следующего_выполнения;
                var str6r = new DateTime().Add(remainingTime).ToString("HH:mm:ss");

                g.DrawString(str5r, font, brBack, lg, y3);
                g.DrawString(str6r, font, brBack, rg + 100, y3);
            }

            // Bottom strip: 16x16 icons at y 78 and x 80, 220 and 360, each caption 20 pixels to
            // the right of its icon and 3 pixels lower, at y 81.
            Font font7 = new Font("Tahoma", 7f);

            System.Drawing.Brush brush;
            brush = new SolidBrush(foreColor);

            int imgSize = 20;
            int lh = 3;
            int lg1 = 80;
            int lg1txt = lg1 + imgSize;

            int rg1 = 220;
            int rg1txt = rg1 + imgSize;

            int rg2 = 360;
            int rg2txt = rg2 + imgSize;

            int ytxt = 78;
            int y = ytxt + lh;

            // Both branches draw the same caption, and only the icon tells success from failure.
            if (Task.IsLastExecuteSuccess)
            {
                g.DrawImage(Resources.OutputControlView_TaskSuccess, lg1, ytxt, 16, 16);
                g.DrawString(ProxyChecker2StringResources.последнее_выполнение, font7, brush, lg1txt, y);
            }
            else
            {
                g.DrawImage(Resources.OutputControlView_TaskFail, lg1, ytxt, 16, 16);
                g.DrawString(ProxyChecker2StringResources.последнее_выполнение, font7, brush, lg1txt, y);
            }

            // A count of zero or less is shown as the все resource text instead of a number.
            string countOfProxies = string.Format(ProxyChecker2StringResources.выбрать_0_прокси, Task.CountOfProxies > 0 ? Task.CountOfProxies.ToString() : ProxyChecker2StringResources.все);
            g.DrawImage(Resources.OutputControlView_CountOfProxies, rg1, ytxt + 1, 16 , 16);
            g.DrawString(countOfProxies, font7, brush, rg1txt, y);

            // The third icon and caption appear only when IsRemoveAfterGet is set.
            if (Task.IsRemoveAfterGet)
            {
                g.DrawImage(Resources.OutputControlView_DeleteAfterGet, rg2, ytxt, 16, 16);
                g.DrawString(ProxyChecker2StringResources.удалить_после_выбора, font7, brush, rg2txt, y);
            }

            // Fonts and brushes are created anew on every paint and released here.
            font.Dispose();
            brFore.Dispose();
            brBack.Dispose();
            font8B.Dispose();
            brush.Dispose();
            font7.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OutputTaskViewControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.LookAndFeel.UseWindowsXPTheme = true;
            this.Margin = new System.Windows.Forms.Padding(20, 20, 0, 0);
            this.Name = "OutputTaskViewControl";
            this.Size = new System.Drawing.Size(600, 105);
            this.ResumeLayout(false);
        }
    }
}
