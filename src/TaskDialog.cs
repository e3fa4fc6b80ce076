/*
 * Wraps TaskDialogInterop.TaskDialog.Show behind static error, information, question and warning
 * helpers. Each one builds a TaskDialogOptions whose owner is the currently active application
 * window and whose title is Properties.Resources.WindowTitle, then shows it. Information and
 * question results are mapped back to MessageBoxResult values. The detailed ShowError overload
 * switches between technical details when LocalConfiguration.DebugMode is on and the caller's
 * friendly texts when it is off.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Postbook.Configuration;
using TaskDialogInterop;

namespace Postbook
{
    /// <summary>
    /// This class shares its name with the library class, so every call into the library is written
    /// fully qualified.
    /// </summary>
    public static class TaskDialog
    {
        /// <summary>
        /// A call with a single string argument binds to this overload rather than the one with
        /// optional parameters, so it always shows the dialog, whatever the debug setting.
        /// </summary>
        public static void ShowError(string mainInstruction)
        {
            // Owner is null when no window of the application is active.
            TaskDialogInterop.TaskDialog.Show(new TaskDialogOptions
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => window.IsActive),
                Title = Properties.Resources.WindowTitle,
                MainInstruction = mainInstruction,
                MainIcon = VistaTaskDialogIcon.Error
            });
        }

        /// <summary>
        /// When showOnlyInDebugMode is true and debug mode is off, nothing is shown at all; callers
        /// use this to keep internal errors silent for end users.
        /// </summary>
        public static void ShowError(string friendlyMainInstruction, string friendlyContent = "", Exception exception = null, bool showOnlyInDebugMode = false)
        {
            // The dialog is shown unless both hold: the flag is set and debug mode is off.
            if (!showOnlyInDebugMode || LocalConfiguration.DebugMode)
            {
                // Create task dialog options
                var options = new TaskDialogOptions
                {
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => window.IsActive),
                    Title = Properties.Resources.WindowTitle
                };

                // In debug mode the friendly texts are ignored. GetFrame(1) is the method that
                // called ShowError, so a call from btnExport_Click puts that name in the title.
                if (LocalConfiguration.DebugMode)
                {
                    // Create stack trace to get the calling method
                    var stackTrace = new StackTrace();

                    // Set main instruction (title)
                    options.MainInstruction = $"In der Komponente \"{stackTrace.GetFrame(1).GetMethod().Name}()\" ist ein Fehler aufgetreten.";

                    // Set message
                    if (exception != null)
                    {
                        // Content becomes the exception's full type name, plus ": " and its
                        // message when one exists. With no exception, only the main instruction is
                        // shown.
                        var message = exception.GetType().ToString();
                        if (!string.IsNullOrEmpty(exception.Message))
                        {
                            message += $": {exception.Message}";
                        }
                        options.Content = message;
                    }
                }
                else
                {
                    // Set main instruction (title)
                    options.MainInstruction = friendlyMainInstruction;

                    // Set message (only if specified)
                    if (!string.IsNullOrEmpty(friendlyContent))
                    {
                        // Empty friendly content leaves Content unset, so the dialog shows only
                        // the main instruction.
                        options.Content = friendlyContent;
                    }
                }

                // Set dialog icon
                options.MainIcon = VistaTaskDialogIcon.Error;

                // Open task dialog
                TaskDialogInterop.TaskDialog.Show(options);
            }
        }

        /// <summary>
        /// Shows only OK unless cancelButton is set. Returns OK only when the library reports
        /// TaskDialogSimpleResult.Ok; every other result maps to Cancel.
        /// </summary>
        public static MessageBoxResult ShowInformation(string mainInstruction, string content = "", bool cancelButton = false)
        {
            // Create task dialog options
            var options = new TaskDialogOptions
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                Title = Properties.Resources.WindowTitle,
                MainInstruction = mainInstruction
            };
            // Empty content leaves Content unset instead of adding an empty text area.
            if (!string.IsNullOrEmpty(content))
            {
                options.Content = content;
            }

            // Set common buttons
            if (cancelButton)
            {
                // Chosen only when a cancel option is requested; otherwise no CommonButtons value
                // is set here.
                options.CommonButtons = TaskDialogCommonButtons.OKCancel;
            }

            // Set dialog icon
            options.MainIcon = VistaTaskDialogIcon.Information;

            // Converts the library's result into the WPF MessageBoxResult that callers compare
            // against.
            if (TaskDialogInterop.TaskDialog.Show(options).Result == TaskDialogSimpleResult.Ok)
            {
                return MessageBoxResult.OK;
            }
            else
            {
                return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Uses custom "Ja"/"Nein" buttons instead of common buttons, with a question icon. The
        /// ampersands mark each button's access-key letter. Only Yes or No is ever returned.
        /// </summary>
        public static MessageBoxResult ShowQuestion(string mainInstruction, string content = "", MessageBoxResult defaultResult = MessageBoxResult.Yes)
        {
            // Create task dialog options
            var options = new TaskDialogOptions
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                Title = Properties.Resources.WindowTitle,
                MainInstruction = mainInstruction
            };
            if (!string.IsNullOrEmpty(content))
            {
                options.Content = content;
            }

            // Set custom buttons
            options.CustomButtons = new[] { "&Ja", "&Nein" };

            // Set default button
            switch (defaultResult)
            {
                // Index 0 is "&Ja" in the CustomButtons array above.
                case MessageBoxResult.Yes:
                    options.DefaultButtonIndex = 0;
                    break;
                // Index 1 is "&Nein". Any defaultResult other than Yes or No leaves
                // DefaultButtonIndex unset.
                case MessageBoxResult.No:
                    options.DefaultButtonIndex = 1;
                    break;
            }

            // Set dialog icon
            options.CustomMainIcon = System.Drawing.SystemIcons.Question;

            // Only index 0 counts as Yes; any other value, including 1, returns No.
            if (TaskDialogInterop.TaskDialog.Show(options).CustomButtonResult == 0)
            {
                return MessageBoxResult.Yes;
            }
            else
            {
                return MessageBoxResult.No;
            }
        }

        /// <summary>
        /// Like ShowInformation but with a warning icon, and it returns nothing because the user's
        /// choice is not read.
        /// </summary>
        public static void ShowWarning(string mainInstruction, string content = "")
        {
            // Create task dialog options
            var options = new TaskDialogOptions
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                Title = Properties.Resources.WindowTitle,
                MainInstruction = mainInstruction
            };
            // Empty content leaves Content unset.
            if (!string.IsNullOrEmpty(content))
            {
                options.Content = content;
            }

            // Set dialog icon
            options.MainIcon = VistaTaskDialogIcon.Warning;

            // Open task dialog
            TaskDialogInterop.TaskDialog.Show(options);
        }
    }
}
