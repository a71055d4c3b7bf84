/*
 * Wraps the WPF windows and message boxes the program uses so that callers get plain results
 * rather than window objects. Modal helpers build a window, center it and call ShowDialog, then
 * read its properties, so values are taken only after the user has closed it. The main-window
 * openers use Show and return at once. Event helpers filter numeric input and accept dropped
 * project files by extension. GetActualVersion compares the server's desktop version with
 * App.APP_VERSION and, if the user agrees, downloads and launches the installer.
 */
using NORDATIX.API.Nodes;
using NORDATIX.Program.Models;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.Models.Users;
using NORDATIX.Program.ViewModels;
using NORDATIX.Program.ViewModels.Nodes;
using NORDATIX.Program.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;


namespace NORDATIX.Program.Services
{
    internal class CommonViewService
    {
        public const string WhiteColor = "#FFFFFF";

        /// <summary>
        /// Both overloads show MainWindow without blocking and return it at once; they differ only
        /// in whether an IRevitContext is passed on.
        /// </summary>
        public static Window OpenMainWindow(string filePath, Action afterProjectClosed, IRevitContext revitContext)
        {
            MainWindow window = new(filePath, afterProjectClosed, revitContext);
            window.Show();
            return window;
        }

        public static Window OpenMainWindow(string filePath, Action afterProjectClosed)
        {
            MainWindow window = new(filePath, afterProjectClosed);
            window.Show();
            return window;
        }

        /// <summary>
        /// The tuple is read after ShowDialog returns, so it reflects the closed window's final
        /// state.
        /// </summary>
        public static (bool UserAnswer, string UserValue) GetStrFromUser(string header, string defaultValue)
        {
            var window = new GetValueFromUserWidow(header, "OK", defaultValue);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Width = 200;
            window.Height = 150;
            window.Topmost = true;
            window.ShowDialog();
            return (window.UserAnswer, window.Value);
        }

        /// <summary>
        /// The UserLP is built even when UserAnswer is false, so callers must check the flag before
        /// using the credentials.
        /// </summary>
        public static (bool UserAnswer, UserLP User) GetLoginPasswordFromUser()
        {
            var window = new GetLoginPasswordFromUserWidow("Кабинет", "Войти");
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Topmost = true;
            window.ShowDialog();
            return (window.UserAnswer, new UserLP() { Username = window.Login, Password = window.Password });

        }
        public static MessageBoxResult AskAreYouSure()
        {
            return Ask("Внимание", "Вы уверены?");
        }

        public static MessageBoxResult AskToSave()
        {
            return Ask("Проект", "Есть изменения. Сохранить?");
        }

        /// <summary>
        /// AskAreYouSure and AskToSave rely on the Yes/No/Cancel default; callers passing other
        /// buttons get only those results.
        /// </summary>
        public static MessageBoxResult Ask(string header, string message, MessageBoxButton btns = MessageBoxButton.YesNoCancel)
        {
            return MessageBox.Show(message, header, btns);
        }
        /// <summary>
        /// The question depends on the current state: when codeHideCurrentStatus is true the user
        /// is asked about reopening, otherwise about hiding. A true result means Yes to whichever
        /// question was shown.
        /// </summary>
        public static bool AskUserToHideProject(bool codeHideCurrentStatus)
        {
            string caption = "Скрытие кода";
            string mess = "Вы хотите скрыть код. Вы уверены?";
            if (codeHideCurrentStatus)
                mess = "Код скрыт. Хотите открыть?";
            var result = MessageBox.Show(mess, caption, MessageBoxButton.YesNo);
            return result == MessageBoxResult.Yes;
        }

        public static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        public static void ShowMessageIfCodeWasHidden()
        {
            ShowMessage("Вы внесли изменения в код, который был заблокирован.\nКод снова открыт");
        }

        /// <summary>
        /// For a PreviewTextInput handler: marking the event handled drops the typed text, so input
        /// containing any character outside 0-9 is rejected, e.g. "12" passes while "1a" or "-" is
        /// blocked.
        /// </summary>
        public static void PreviewTextInputToBeNumber(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        public static (UserUISetting UISetting, bool IsDeleted) OpenDialogUserUISetWindow(IEnumerable<NodeItemViewModelBase> allInputsNodes, Action deleteUI,UserUISetting userUISetting)
        {
            var window = new UserUISettingWindow();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var dataContext = new UserUISettingViewModel(window.ViewResult, allInputsNodes, deleteUI, userUISetting);
            window.DataContext = dataContext;
            // The handler is attached before the editor text is set, so the first assignment
            // writes XMLCode back once, and later edits flow into the view model.
            window.CodeSpaceEditor.TextChanged += (s, e) =>
            {
                dataContext.XMLCode = window.CodeSpaceEditor.Text;
            };
            window.CodeSpaceEditor.Text = dataContext.XMLCode;
            window.ShowDialog();
            return (dataContext.GetNewSetting(), dataContext.IsDeleted);
        }

        public static void OpenDropProject(object sender, DragEventArgs e, Action<string> actionWithFile)
        {
            try
            {
                // Only the first dropped file is used; a drop with no file list makes First throw,
                // and the error is reported through ShowMessage.
                var fileName = ((string[])e.Data.GetData(DataFormats.FileDrop, true)).First();
                // The extension is lower-cased and stripped of its dot, so "Plan.NVPROJ" matches
                // FILE_FORMAT but "Plan.nvproj.bak" does not. Non-matching files get
                // DragDropEffects.None and actionWithFile is skipped.
                if (Path.GetExtension(fileName).ToLowerInvariant().Replace(".", "") != Constants.FILE_FORMAT)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                else
                {
                    actionWithFile(fileName);
                }
            }
            catch (Exception error)
            {
                CommonViewService.ShowMessage(error.Message);
            }
        }

        /// <summary>
        /// Failures inside the try, including a non-OK status, bad JSON, a failed download or a
        /// failed launch, end the check without a message.
        /// </summary>
        public static async Task GetActualVersion()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var url = $"{Constants.HOST}api/version/desktop";
                    var response = await client.GetAsync(url);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        using var sr = new StreamReader(await response.Content.ReadAsStreamAsync(), System.Text.Encoding.UTF8);
                        var data = sr.ReadToEnd();
                        var actualVersionInfo = System.Text.Json.JsonSerializer.Deserialize<VersionData>(data, new JsonSerializerOptions());
                        // Equal versions end the check; any other number, higher or lower, leads
                        // to the install prompt.
                        if (actualVersionInfo.Number == App.APP_VERSION)
                            return;
                        if (CommonViewService.Ask($"Доступна новая версия {actualVersionInfo.Number}", $"Установить?\nПоследние изменения:\n{actualVersionInfo.Text}", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            // The installer goes to the user's downloads folder when it exists,
                            // otherwise to the system temp folder.
                            var tempPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\downloads";
                            if (!Directory.Exists(tempPath))
                            {
                                tempPath = Path.GetTempPath();
                            }
                            // Path.GetFileName keeps only the last segment of the name sent by the
                            // server. Empty, blank, "." or ".." names stop the update, so the
                            // download target stays inside tempPath.
                            var installerFileName = Path.GetFileName(actualVersionInfo.FileName);
                            if (string.IsNullOrEmpty(installerFileName?.Trim()) || installerFileName == "." || installerFileName == "..")
                                return;
                            var fullPath = Path.Combine(tempPath, installerFileName);
                            using (System.Net.WebClient wc = new())
                            {
                                // The download is synchronous and overwrites any file of the same
                                // name at fullPath.
                                wc.DownloadFile($"{Constants.HOST}{actualVersionInfo.LoadLink}", fullPath);
                            }
                            // The installer is started only once the notice has been acknowledged.
                            if (CommonViewService.Ask($"Установка NORDATIX {actualVersionInfo.Number}", "Для корректной установки закройте приложения, которые используют NORDATIX", System.Windows.MessageBoxButton.OK) == System.Windows.MessageBoxResult.OK)
                                System.Diagnostics.Process.Start(fullPath);
                        }
                    }
                }
                catch
                {
                    return;
                }
            }
        }
    }
}
