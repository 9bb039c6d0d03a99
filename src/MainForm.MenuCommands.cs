/*
 * Handles the main window's menu items, context menus, tray icon, keys and global hotkeys. Most
 * handlers pass straight through to a command method on this form or to printManager, filterTree,
 * notebookFilterView or taskListView. The commands share state through App.Settings, App.Tasks and
 * the app instance. The three task-file commands each run the same steps: offer a sync if
 * App.SyncManager.NeedsToSync, offer to save unsaved changes, do the file work, write the new name
 * and path to App.Settings only if that work succeeded, and then update the window caption. The
 * DropDownOpening and Opening handlers recompute which items are enabled each time a menu is
 * shown, so enabled states follow the current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows.Forms;
using EldeTec.Net.Toodledo;
using EldeTec.Forms;
using EldeTec.Sync;

namespace EldeTec
{
    public partial class MainForm : Form
    {
        #region Print
        /// <summary>
        /// The print, page setup and print preview items pass straight to printManager; this form
        /// keeps no print state of its own.
        /// </summary>
        private void pageSetupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.printManager.PageSetupCommand();
        }

        private void printToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.printManager.PrintCommand();
        }


        #endregion
        #region save

        private void saveToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.SaveCommand();
        }

        /// <summary>
        /// Saves through the app instance and does not touch App.Settings, unlike the Save As and
        /// Open commands, which also record the file name.
        /// </summary>
        private void SaveCommand()
        {
            app.Save();
        }


        /// <summary>
        /// Flips the check mark first and then copies it into App.Settings.AutoSave, so the menu
        /// and the setting always match after a click. The settings are not saved to disk here.
        /// </summary>
        private void autoSaveMenuItem_Click(object sender, System.EventArgs e)
        {
            this.autoSaveMenuItem.Checked = !this.autoSaveMenuItem.Checked;
            App.Settings.AutoSave = this.autoSaveMenuItem.Checked;
        }
        #endregion
        #region App exit
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ExitCommand();
        }

        /// <summary>
        /// forceExit is set before Close, so the flag is already true while the form runs its
        /// closing handling.
        /// </summary>
        private void ExitCommand()
        {
            this.forceExit = true;
            this.Close();
        }
        #endregion
        #region taskCommands

        private void newTaskToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            NewTaskCommand(false);

        }

        private void deleteTaskToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DeleteTaskCommand();
        }

        private void taskPropertiesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            EditTaskCommand();
        }


        private void newProjectToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.NewProjectCommand();
        }

        private void deleteProjectToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.DeleteProjectCommand();
        }

        private void renameProjectToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.RenameProjectCommand();
        }

        private void newContextToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.NewContextCommand();
        }

        private void deleteContextToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.DeleteContextCommand();
        }

        private void renameContextToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            this.filterTree.RenameContextCommand();
        }

        #endregion
        #region viewCommands

        private void showCompletedTasksToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ShowCompletedCommand();
        }
        #endregion
        #region help
        /// <summary>
        /// The Help item, the Online Help item, the help button and the public HelpCommand all end
        /// in OnlineHelpCommand, so changing the help target in one place covers every entry point.
        /// </summary>
        private void helpToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            OnlineHelpCommand();
        }

        public void HelpCommand()
        {
            OnlineHelpCommand();
        }

        private void onlineHelpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OnlineHelpCommand();
        }

        private void OnlineHelpCommand()
        {
            // As for EldeTec Online, the address is shown when no browser can be started.
            try
            {
                Process.Start("www.eldetec.example/help");
            }
            catch (SystemException ex)
            {
                MessageForm.Show("Unable to link to www.eldetec.example/help. Please use your browser. The error message was " + ex.Message, "EldeTec");
            }
        }

        private void eldeTecOnlineToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            EldeTecOnlineCommand();
        }

        private void EldeTecOnlineCommand()
        {
            try
            {
                Process.Start("www.eldetec.example");
            }
            catch (SystemException ex)
            {
                MessageForm.Show("Unable to link to www.eldetec.example. Please use your browser. The error message was " + ex.Message, "EldeTec");
            }
        }
        #endregion
        #region update

        private void checkForUpdatesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            CheckForUpdatesCommand();
        }

        /// <summary>
        /// Three outcomes come from UpdateManager: the information cannot be read, no newer version
        /// exists, or a newer version exists and the user is asked whether to open the download
        /// page.
        /// </summary>
        private void CheckForUpdatesCommand()
        {
            UpdateManager updater = new UpdateManager();
            // When ReadLatest returns false, IsUpdateAvailable is never consulted and the "not
            // currently available" message is shown instead.
            if (updater.ReadLatest())
            {
                if (updater.IsUpdateAvailable)
                {
                    string message = updater.Message;
                    // The updater may supply its own prompt text; a null or empty Message falls
                    // back to the built-in question.
                    if (string.IsNullOrEmpty(message))
                    {
                        message = "A newer version of EldeTec is available. Would you like to download it? You will be taken to our download page";
                    }
                    if (DialogResult.Yes == MessageForm.Show(message, "EldeTec Update", MessageBoxButtons.YesNo))
                    {
                        // An empty UpdateURL falls back to the fixed download page, so the launch
                        // below always gets an address.
                        string url = updater.UpdateURL;
                        if (string.IsNullOrEmpty(url))
                        {
                            url = "http://www.eldetec.example/download/";
                        }
                        // Every exception from starting the browser is caught, and the address is
                        // shown in a message instead, so the user can still reach the page by
                        // hand.
                        try
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        catch
                        {
                            message = "Please visit our download page at " + url;
                            MessageForm.Show(message, "EldeTec");
                        }
                    }
                }
                else
                {
                    MessageForm.Show("You have the latest version. Thank you for checking.", "EldeTec Update");
                }
            }
            else
            {
                MessageForm.Show("Update information is not currently available. Please try later", "EldeTec Update");
            }
        }
        #endregion
        #region registration

        private void registerEldeTecToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegisterCommand();

        }

        /// <summary>
        /// Hands licenseManager to the Register dialog as eSeller, so the dialog works on the same
        /// license state the rest of the form reads. The thank-you message appears only when the
        /// dialog returns OK; Cancel or close shows nothing.
        /// </summary>
        private void RegisterCommand()
        {


            Register form = new Register();
            form.eSeller = this.licenseManager;
            DialogResult result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                MessageForm.Show("Thank you for registering EldeTec. \nFor information and support please visit www.eldetec.example", "EldeTec Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void ManagementEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            UpdateModeFromRegistry();
        }

        private void UpdateModeFromRegistry()
        {
            int val = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\ImmersiveShell", "TabletMode", 0);
        }

        /// <summary>
        /// Returns true when the user is registered, or when the trial still has zero or more days
        /// left. It returns false and shows the purchase message only when TrialDaysLeft is
        /// negative: 0 days left still passes, and -1 fails.
        /// </summary>
        private bool CheckOwnership()
        {
            if (this.licenseManager.IsRegistered)
                return true;

            if (licenseManager.TrialDaysLeft < 0)
            {
                MessageForm.Show("To continue using EldeTec, you must purchase it. \nPlease visit www.eldetec.example", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        private void aboutEldeTecToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AboutCommand();
        }

        /// <summary>
        /// The About dialog also receives licenseManager. Registration starts from About only when
        /// the dialog closes with OK and its UserAction is exactly "Register"; any other action or
        /// result does nothing.
        /// </summary>
        private void AboutCommand()
        {
            About a = new About();
            a.eSeller = this.licenseManager;
            if (a.ShowDialog() == DialogResult.OK)
            {
                if (a.UserAction == "Register")
                {
                    RegisterCommand();
                }
            }
        }
        #endregion

        #region CanCommands

        /// <summary>
        /// Deletion is allowed when at least one task is selected; both a null array and an empty
        /// array give false.
        /// </summary>
        private bool CanDelete()
        {

            Task[] tasks = taskListView.SelectedTasks;

            return tasks != null && tasks.Length > 0;
        }
        #endregion
        #region edit menu

        /// <summary>
        /// Runs each time the Edit menu opens, so item states reflect the selection at that moment
        /// and not at some earlier time.
        /// </summary>
        private void editToolStripMenuItem1_DropDownOpening(object sender, EventArgs e)
        {

            Task[] tasks = taskListView.SelectedTasks;
            deleteTaskMenuItem.Enabled = CanDelete();
            // Duplicate uses the same selection test as CanDelete, while New Subtask and
            // Properties depend on CurrentTask. With three rows selected but no current row,
            // Delete and Duplicate are enabled and Properties is not.
            duplicateTaskToolStripMenuItem.Enabled = tasks != null && tasks.Length > 0;
            newSubtaskToolStripMenuItem.Enabled = this.taskListView.CurrentTask != null;

            taskPropertiesMenuItem.Enabled = this.taskListView.CurrentTask != null;

            // The project, context, tag, filter and goal items take their state from the filter
            // tree, which knows which kind of node is selected.
            this.renameProjectMenuItem.Enabled = this.filterTree.CanRenameProject;
            this.renameContextMenuItem.Enabled = this.filterTree.CanRenameContext;
            this.deleteProjectMenuItem.Enabled = this.filterTree.CanDeleteProject;
            this.deleteContextMenuItem.Enabled = this.filterTree.CanDeleteContext;
            this.renameTagMenuItem.Enabled = this.filterTree.CanRenameTag;
            this.deleteTagMenuItem.Enabled = this.filterTree.CanDeleteTag;
            this.editFilterToolStripMenuItem.Enabled = this.filterTree.CanRenameFilter;
            this.deleteFilterToolStripMenuItem.Enabled = this.filterTree.CanDeleteFilter;
            this.renameGoalToolStripMenuItem.Enabled = this.filterTree.CanRenameGoal;
            this.deleteGoalToolStripMenuItem.Enabled = this.filterTree.CanDeleteGoal;
            this.goalPropertiesToolStripMenuItem.Enabled = this.filterTree.CanEditGoal;
        }
        #endregion

        /// <summary>
        /// When registered, the Register item is disabled and relabelled "Registered" with a
        /// one-computer tooltip. The relabelling happens only in the registered branch.
        /// </summary>
        private void helpToolStripMenuItem2_DropDownOpening(object sender, EventArgs e)
        {
            this.registerEldeTecMenuItem.Enabled = !this.licenseManager.IsRegistered;
            if (this.licenseManager.IsRegistered)
            {
                registerEldeTecMenuItem.Text = "Registered";
                registerEldeTecMenuItem.ToolTipText = "Registered for use on one computer";
            }
        }

        private void fontToolStripButton_Click(object sender, EventArgs e)
        {
            FontCommand();
        }

        /// <summary>
        /// The task list's context menu repeats the Edit menu's enabling rules and adds the group
        /// and ungroup items, whose state comes from taskListView.
        /// </summary>
        private void tlvContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

            deleteTaskContextMenuItem.Enabled = CanDelete();
            taskPropertiesContextMenuItem.Enabled = this.taskListView.CurrentTask != null;
            groupTasksContextMenuItem.Enabled = this.taskListView.CanGroup;
            ungroupTaskContextMenuItem.Enabled = this.taskListView.CanUngroup;
            Task[] tasks = taskListView.SelectedTasks;
            duplicateTaskContextMenuItem1.Enabled = tasks != null && tasks.Length > 0;
            newSubtaskContextMenuItem1.Enabled = this.taskListView.CurrentTask != null;
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            printManager.PrintPreviewCommand();
        }

        private void getProxyInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows whatever text Toodledo.GetProxy returns as an information message.
            MessageForm.Show(Toodledo.GetProxy(), "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void groupTasksContextMenuItem_Click(object sender, EventArgs e)
        {
            this.taskListView.GroupSelected();
        }

        private void ungroupTaskContextMenuItem_Click(object sender, EventArgs e)
        {
            this.taskListView.UngroupSelected();
        }

        /// <summary>
        /// Toggles SortSubtasks and keeps the check mark in step with it. Tasks are regrouped only
        /// when sorting is switched on; switching it off leaves the current order as it is. Nothing
        /// is saved to disk here.
        /// </summary>
        private void sortSubtasksMenuItem_Click(object sender, EventArgs e)
        {
            App.Settings.SortSubtasks = !App.Settings.SortSubtasks;
            sortSubtasksMenuItem.Checked = App.Settings.SortSubtasks;
            if (App.Settings.SortSubtasks)
                App.Tasks.Regroup();
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
            OnlineHelpCommand();
        }

        private void proxySettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ProxyCommand();
        }

        /// <summary>
        /// Settings change only when the dialog returns OK; cancelling leaves every proxy setting
        /// unchanged. All six values are written and then saved once, so the stored settings hold
        /// one dialog's answers together.
        /// </summary>
        public void ProxyCommand()
        {
            using (ProxyDialog dlg = new ProxyDialog())
            {
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    App.Settings.ProxyAuthentication = dlg.ProxyAuthentication;
                    App.Settings.ProxyUsername = dlg.Username;
                    // The password is stored as the result of ToodleSyncManager.Encrypt, not as
                    // the text typed into the dialog.
                    App.Settings.ProxyPassword = ToodleSyncManager.Encrypt(dlg.Password);
                    App.Settings.ProxyAddress = dlg.ProxyAddress;
                    App.Settings.UseDefaultProxy = dlg.UseDefaultProxy;
                    App.Settings.UseProxy = dlg.UseProxy;
                    App.Settings.Save();
                }
            }
        }

        private void taskBindingSource_CurrentChanged(object sender, EventArgs e)
        {

        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenFromSystemTrayCommand();
        }

        /// <summary>
        /// Reverses GoToSystemTray: shows the form again, hides the tray icon, and then activates
        /// and focuses the window so it takes keyboard input. It is reached from the tray menu, a
        /// double-click on the tray icon and the open hotkey.
        /// </summary>
        private void OpenFromSystemTrayCommand()
        {
            this.BringToFront();
            this.Show();
            // The window state comes from App.Settings.MainWindowState, so the window returns
            // maximised or normal as recorded there rather than as it was hidden.
            this.WindowState = App.Settings.MainWindowState;
            this.notifyIcon.Visible = false;
            this.Activate();
            this.Focus();
        }

        private void newTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewTaskCommand(false);

        }

        private void exitToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            ExitCommand();
        }

        private void notifyContextMenu_Click(object sender, EventArgs e)
        {
            this.OpenFromSystemTrayCommand();
        }

        /// <summary>
        /// The toggle is saved at once, unlike AutoSave and SortSubtasks, so it persists even if
        /// the app later ends without saving settings.
        /// </summary>
        private void useSystemTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            App.Settings.UseSystemTray = !App.Settings.UseSystemTray;
            this.useSystemTrayToolStripMenuItem.Checked = App.Settings.UseSystemTray;
            App.Settings.Save();
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            this.OpenFromSystemTrayCommand();
        }

        /// <summary>
        /// Settings are saved before the form hides, so they are already on disk while only the
        /// tray icon remains. The icon is made visible so the window can be brought back from it.
        /// </summary>
        private void GoToSystemTray()
        {
            App.Settings.Save();
            this.Hide();
            this.notifyIcon.Visible = true;
        }

        private void newTagMenuItem_Click(object sender, EventArgs e)
        {
            this.filterTree.NewTagCommand();
        }

        private void renameTagMenuItem_Click(object sender, EventArgs e)
        {
            this.filterTree.RenameTagCommand();
        }

        private void deleteTagMenuItem_Click(object sender, EventArgs e)
        {
            this.filterTree.DeleteTagCommand();
        }

        private void deleteUnusedTagsMenuItem_Click(object sender, EventArgs e)
        {
            this.filterTree.DeleteUnusedTagsCommand();
        }

        /// <summary>
        /// The check mark is read back from App.RunAtWinStartup after the toggle, so it shows the
        /// value the property now reports.
        /// </summary>
        private void startWhenWindowsStartsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            App.RunAtWinStartup = !App.RunAtWinStartup;
            startWhenWindowsStartsToolStripMenuItem.Checked = App.RunAtWinStartup;
            App.Settings.Save();
        }

        private void deleteAllCompletedTasksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteAllCompletedCommand();
        }

        /// <summary>
        /// Deletes every complete task after a confirmation, then reports how many went. If
        /// OriginalList is empty it returns at once without asking.
        /// </summary>
        public static void DeleteAllCompletedCommand()
        {
            if (App.Tasks.OriginalList.Count < 1)
                return;
            string msg = "Really delete all completed tasks?\nThis command cannot be undone.";
            if (MessageForm.Show(msg, "Delete all completed tasks", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                int count = 0;
                // Walks OriginalList from the last index down to 0. If removing a task shortens
                // that list, the indexes still to visit lie below the removed one and are
                // unaffected, so no task is skipped.
                for (int i = App.Tasks.OriginalList.Count - 1; i >= 0; i--)
                {
                    Task t = App.Tasks.OriginalList[i];
                    if (t.IsComplete)
                    {
                        // The subtasks of a deleted task are kept. Their Parent is cleared so they
                        // stay in the list as top-level tasks instead of pointing at a removed
                        // parent.
                        if (t.HasSubtasks)
                        {
                            for (int index = t.Subtasks.Count - 1; index >= 0; index--)
                            {
                                t.Subtasks[index].Parent = null;
                            }
                        }
                        // A complete subtask is also taken out of its parent's Subtasks list, so
                        // the parent doesn't keep a link to a deleted task.
                        if (t.Parent != null)
                            t.Parent.Subtasks.Remove(t);
                        App.Tasks.Remove(t);
                        count++;
                    }
                }
                // OnTasksDidDelete is called once after the whole loop, not once per task,
                // including when nothing was deleted.
                App.Tasks.OnTasksDidDelete();
                // The wording depends on the count: 0 gives the "no completed tasks" message, 1
                // the singular, and, for example, 4 gives "Deleted 4 completed tasks".
                switch (count)
                {
                    case 0:
                        MessageForm.Show("There were no completed tasks to delete", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;

                    case 1:
                        MessageForm.Show("Deleted 1 completed task", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;

                    default:
                        MessageForm.Show("Deleted " + count.ToString() + " completed tasks", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }
            }
        }

        private void fontMenuItem_Click_1(object sender, EventArgs e)
        {
            this.FontCommand();
        }

        private void goToSystemTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.GoToSystemTray();
        }

        private void showNegativePriorityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowNegativeCommand();
        }

        /// <summary>
        /// Writes the current tasks to a file the user picks and makes that file the current task
        /// file. Cancel at the sync prompt ends the command; No goes on without syncing, and Yes
        /// syncs first and then goes on.
        /// </summary>
        private void SaveAsCommand()
        {
            if (App.SyncManager.NeedsToSync)
            {
                string msg = "You are recommended to sync with Toodledo before changing your task file. Do you want to do this now?";
                switch (MessageForm.Show(msg, "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        this.SyncCommand();
                        break;

                    case DialogResult.Cancel:
                        return;
                }
            }
            // The dialog opens at the current task file's folder with its name filled in, and
            // offers only .xml files.
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.FileName = Path.GetFileName(App.Settings.TaskFileName);
                dlg.Filter = "Task files (*.xml)|*.xml";
                dlg.InitialDirectory = App.Settings.TaskFilePath;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;

                    try
                    {
                        // If SaveAs throws, the error is shown and the command returns before
                        // App.Settings is changed, so the previous file stays the current task
                        // file.
                        app.SaveAs(dlg.FileName);
                    }

                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        string msg = "Unable to switch to task file " + dlg.FileName + ". " + ex.Message;
                        MessageForm.Show(msg, "EldeTec");
                        return;
                    }
                    // Reached only after SaveAs succeeded: the new name and folder are stored and
                    // saved, and Dirty is cleared, since the tasks now match the new file.
                    App.Settings.TaskFileName = dlg.FileName;
                    App.Settings.TaskFilePath = Path.GetDirectoryName(dlg.FileName);
                    App.Settings.Save();
                    app.Dirty = false;
                    this.Cursor = Cursors.Default;
                }
            }
        }


        /// <summary>
        /// Switches to another task file. It first offers a sync, then offers to save unsaved
        /// changes; Cancel at either prompt ends the command before the file dialog opens.
        /// </summary>
        private void OpenFileCommand()
        {

            if (App.SyncManager.NeedsToSync)
            {
                string msg = "You are recommended to sync with Toodledo before changing your task file. Do you want to do this now?";
                DialogResult res = MessageForm.Show(msg, "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                switch (res)
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        this.SyncCommand();
                        break;

                    case DialogResult.Cancel:
                        return;
                }
            }

            if (app.Dirty)
            {
                string msg = "Do you want to save the current task file before opening another one?";
                switch (MessageForm.Show(msg, "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        app.Save();
                        break;

                    case DialogResult.Cancel:
                        return;
                }
            }
            // App.Settings still names the old file until the open succeeds, and the error path
            // below relies on this to reopen it.
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.FileName = Path.GetFileName(App.Settings.TaskFileName);
                dlg.Filter = "Task files (*.xml)|*.xml";
                dlg.InitialDirectory = App.Settings.TaskFilePath;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;

                    try
                    {
                        // A false result from OpenFile returns quietly with the settings
                        // unchanged, so the previous file stays recorded as current.
                        if (!app.OpenFile(dlg.FileName))
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }

                    catch (Exception ex)
                    {
                        // On an exception the previous file is reopened from
                        // App.Settings.TaskFileName, which still holds the old name because the
                        // settings are written only after a successful open. The cursor goes back
                        // to a wait cursor for that reload and then returns to default.
                        this.Cursor = Cursors.Default;
                        string msg = "Unable to open file because of an error: " + ex.Message + ". Reopening previous file";
                        MessageForm.Show(msg, "EldeTec");
                        this.Cursor = Cursors.WaitCursor;
                        app.OpenFile(App.Settings.TaskFileName);
                        this.Cursor = Cursors.Default;
                        return;
                    }
                    // Only a successful open reaches here; the chosen name and its folder become
                    // the current task file and are saved.
                    App.Settings.TaskFileName = dlg.FileName;
                    App.Settings.TaskFilePath = Path.GetDirectoryName(dlg.FileName);
                    App.Settings.Save();
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Switches to the default task file, using the same sync and save prompts as
        /// OpenFileCommand.
        /// </summary>
        private void UseDefaultFileCommand()
        {
            // If the default file is already current, the command only ticks the menu item and
            // returns, with no prompts and no reload.
            if (App.Settings.TaskFileName == Settings.DefaultTaskFile)
            {
                this.useDefaultTaskFileToolStripMenuItem.Checked = true;
                return;
            }

            if (App.SyncManager.NeedsToSync)
            {
                string msg = "You are recommended to sync with Toodledo before changing your task file. Do you want to do this now?";
                DialogResult res = MessageForm.Show(msg, "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                switch (res)
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        this.SyncCommand();
                        break;

                    case DialogResult.Cancel:
                        return;
                }
            }

            if (app.Dirty)
            {
                string msg = "Do you want to save the current task file before opening another one?";
                switch (MessageForm.Show(msg, "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        app.Save();
                        break;

                    case DialogResult.Cancel:
                        return;
                }
            }

            // Uses Settings.DefaultTaskFile as it stands; its folder is taken from it with
            // Path.GetDirectoryName once the open succeeds.
            string fileName = Settings.DefaultTaskFile;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // As for Open, a file that is not there changes nothing.
                if (!app.OpenFile(fileName))
                {
                    this.Cursor = Cursors.Default;
                    return;
                }
            }

            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                string msg = "Unable to open file because of an error: " + ex.Message;
                MessageForm.Show(msg, "EldeTec");
                this.Cursor = Cursors.WaitCursor;
                app.OpenFile(App.Settings.TaskFileName);
                this.Cursor = Cursors.Default;
                return;
            }

            // As in OpenFileCommand, the settings change only after the open succeeded, so the
            // error path above can still reload the previous file by name.
            App.Settings.TaskFileName = fileName;
            App.Settings.TaskFilePath = Path.GetDirectoryName(fileName);
            App.Settings.Save();
            this.useDefaultTaskFileToolStripMenuItem.Checked = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The caption shows the file name only when the current file is not the default one. For
        /// example, a file other than Settings.DefaultTaskFile gives "EldeTec - " followed by its
        /// full name.
        /// </summary>
        public void SetCaption()
        {
            if (App.Settings.TaskFileName != Settings.DefaultTaskFile)
                this.Text = "EldeTec - " + App.Settings.TaskFileName;
            else
                this.Text = "EldeTec";
        }

        /// <summary>
        /// The Use Default, Open and Save As handlers each call SetCaption after their command,
        /// whether it finished, failed or was cancelled, so the caption always matches
        /// App.Settings.TaskFileName.
        /// </summary>
        private void useDefaultTaskFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UseDefaultFileCommand();
            SetCaption();
        }

        private void openToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileCommand();
            SetCaption();
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAsCommand();
            this.SetCaption();
        }

        /// <summary>
        /// The check mark is recomputed on each opening from the current file name, because an Open
        /// or Save As can move away from the default file without clearing it.
        /// </summary>
        private void fileMenu_DropDownOpening(object sender, EventArgs e)
        {
            this.useDefaultTaskFileToolStripMenuItem.Checked = App.Settings.TaskFileName == Settings.DefaultTaskFile;
        }

        private void useProjectsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UseProjectsCommand(true);
        }

        private void useFoldersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UseFoldersCommand(true);
        }

        /// <summary>
        /// Labels the project menus in both the task and notebook menus as "Project" and sets the
        /// check marks. It renames the Project column headers in both grids, switches both filter
        /// views and resets the column header menus. The save flag lets a caller apply the mode
        /// without writing settings to disk.
        /// </summary>
        private void UseProjectsCommand(bool save)
        {
            this.projectMenuItem.Text = "&Project";
            this.newProjectMenuItem.Text = "&New Project";
            this.renameProjectMenuItem.Text = "&Rename Project";
            this.deleteProjectMenuItem.Text = "&Delete Project";

            this.projectArchiveToolStripMenuItem1.Text = "Project &Archive...";
            this.nbProjectMenu.Text = "&Project";
            this.nbNewProjectMenu.Text = "&NewProject";
            this.nbRenameProjectMenu.Text = "&RenameProject";
            this.nbDeleteProjectMenu.Text = "&Delete Project";

            this.useFoldersToolStripMenuItem.Checked = false;
            this.useProjectsToolStripMenuItem.Checked = true;
            this.nbUseFoldersMenu.Checked = false;
            this.nbUseProjectsMenu.Checked = true;

            // FindColumn may return null when the grid has no such column, so the header is
            // renamed only when one is found.
            DataGridViewColumn c1 = this.taskListView.FindColumn("Project");
            if (c1 != null)
            {
                c1.HeaderText = "Project";
                c1.ToolTipText = "Project";
            }

            DataGridViewColumn c2 = this.notebookView.FindColumn("NoteProject");
            if (c2 != null)
            {
                c2.HeaderText = "Project";
                c2.ToolTipText = "Project";
            }

            this.filterTree.UseProjects = true;
            this.notebookFilterView.UseProjects = true;
            this.taskListView.SetColumnHeaderContextMenu();
            this.notebookView.SetColumnHeaderContextMenu();
            App.Settings.UseProjects = true;
            // A main filter of "Folders" becomes "Projects"; any other value is left alone.
            if (App.Settings.MainFilter == "Folders")
                App.Settings.MainFilter = "Projects";
            this.UpdateCounts();
            if (save)
                App.Settings.Save();
        }

        /// <summary>
        /// Mirrors UseProjectsCommand for folder naming: labels, check marks and headers read
        /// "Folder", both filter views drop projects, and a main filter of "Projects" becomes
        /// "Folders".
        /// </summary>
        private void UseFoldersCommand(bool save)
        {
            this.projectMenuItem.Text = "&Folder";
            this.newProjectMenuItem.Text = "&New Folder";
            this.renameProjectMenuItem.Text = "&Rename Folder";
            this.deleteProjectMenuItem.Text = "&Delete Folder";

            this.projectArchiveToolStripMenuItem1.Text = "Folder &Archive...";
            this.nbProjectMenu.Text = "&Folder";
            this.nbNewProjectMenu.Text = "&NewFolder";
            this.nbRenameProjectMenu.Text = "&RenameFolder";
            this.nbDeleteProjectMenu.Text = "&Delete Folder";


            this.useFoldersToolStripMenuItem.Checked = true;
            this.useProjectsToolStripMenuItem.Checked = false;
            this.nbUseFoldersMenu.Checked = true;
            this.nbUseProjectsMenu.Checked = false;
            DataGridViewColumn c1 = this.taskListView.FindColumn("Project");
            if (c1 != null)
            {
                c1.HeaderText = "Folder";
                c1.ToolTipText = "Folder";
            }

            DataGridViewColumn c2 = this.notebookView.FindColumn("NoteProject");
            if (c2 != null)
            {
                c2.HeaderText = "Folder";
                c2.ToolTipText = "Folder";
            }
            this.filterTree.UseProjects = false;
            this.notebookFilterView.UseProjects = false;
            this.taskListView.SetColumnHeaderContextMenu();
            this.notebookView.SetColumnHeaderContextMenu();
            App.Settings.UseProjects = false;
            if (App.Settings.MainFilter == "Projects")
                App.Settings.MainFilter = "Folders";
            this.UpdateCounts();
            if (save)
                App.Settings.Save();
        }

        /// <summary>
        /// Sets both goal check marks from one flag, so exactly one of them is ticked. It then
        /// switches the filter tree, recounts, expands the goal nodes, and saves only when save is
        /// true.
        /// </summary>
        public void UseGoalHierarchyCommand(bool use, bool save)
        {
            this.useGoalHierarchyToolStripMenuItem.Checked = use;
            this.useGoalListToolStripMenuItem.Checked = !use;
            // The setting comes first: the tree's recount reads it.
            App.Settings.UseGoalHierarchy = use;
            this.filterTree.UseGoalHierarchy = use;
            this.UpdateCounts();
            this.filterTree.ExpandGoals();
            if (save)
                App.Settings.Save();
        }

        /// <summary>
        /// F6 moves focus across the task panes in a ring: filter tree to task list, task list to
        /// note box when it is visible or else to the filter tree, and note box back to the filter
        /// tree.
        /// </summary>
        private void filterTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                this.taskListView.Focus();
            }
        }

        /// <summary>
        /// Return opens the current task's properties and Delete deletes the selection. Both mark
        /// the key handled, so the list does not also act on the key.
        /// </summary>
        private void taskListView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        EditTaskCommand();
                        e.Handled = true;
                        break;
                    }
                // Focus is put back on the task list after deleting, so the user can go on using
                // the keyboard in the list.
                case Keys.Delete:
                    {
                        DeleteTaskCommand();
                        taskListView.Focus();
                        e.Handled = true;
                        break;
                    }
                case Keys.F6:
                    {
                        if (noteTextBox.Visible)
                            noteTextBox.Focus();
                        else
                        {
                            filterTree.Focus();
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Completes the task-pane F6 ring by returning from the note box to the filter tree.
        /// </summary>
        private void noteTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                this.filterTree.Focus();
            }
        }

        /// <summary>
        /// The search box and the show-completed control both send F6 to the list of whichever view
        /// is active, notes or tasks.
        /// </summary>
        private void searchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                if (this.IsNoteView)
                    this.notebookView.Focus();
                else
                    this.taskListView.Focus();
            }
        }

        private void notebookFilterView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                this.notebookView.Focus();
            }
        }

        /// <summary>
        /// The notebook grid follows the task list's key rules for its own pane ring: Return edits
        /// the note, Delete deletes it, and F6 moves to the note view when it is visible or else to
        /// the notebook filter view.
        /// </summary>
        private void notebookView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        EditNoteCommand();
                        e.Handled = true;
                        break;
                    }
                case Keys.Delete:
                    {
                        DeleteNoteCommand();
                        e.Handled = true;
                        break;
                    }
                case Keys.F6:
                    {
                        if (notebookNoteView.Visible)
                            notebookNoteView.Focus();
                        else
                            notebookFilterView.Focus();
                    }
                    break;
            }

        }


        private void notebookNoteView_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                this.notebookFilterView.Focus();
            }
        }

        private void showCompleted_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                if (this.IsNoteView)
                    this.notebookView.Focus();
                else
                    this.taskListView.Focus();
            }
        }

        /// <summary>
        /// Opens the column chooser of the grid that belongs to the active view.
        /// </summary>
        private void showHideColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IsNoteView)
            {
                notebookView.ShowColumnHeaderContextMenu();
            }
            else
            {
                taskListView.ShowColumnHeaderContextMenu();
            }
        }

        /// <summary>
        /// The project commands go to the notebook filter view while notes are shown and to the
        /// task filter tree otherwise. The context commands always go to the filter tree.
        /// </summary>
        private void newProjectMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IsNoteView)
                this.notebookFilterView.NewProjectCommand();
            else
                this.filterTree.NewProjectCommand();
        }

        private void renameProjectMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IsNoteView)
                this.notebookFilterView.RenameProjectCommand();
            else
                this.filterTree.RenameProjectCommand();
        }

        private void deleteProjectMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IsNoteView)
                this.notebookFilterView.DeleteProjectCommand();
            else
                this.filterTree.DeleteProjectCommand();
        }

        private void newContextMenuItem_Click(object sender, System.EventArgs e)
        {
            this.filterTree.NewContextCommand();

        }

        private void renameContextMenuItem_Click(object sender, System.EventArgs e)
        {
            this.filterTree.RenameContextCommand();
        }

        private void deleteContextMenuItem_Click(object sender, System.EventArgs e)
        {
            this.filterTree.DeleteContextCommand();
        }

        /// <summary>
        /// Intercepts WM_HOTKEY so the global hotkeys work even while the window is hidden in the
        /// tray; every other message goes to the base WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_HOTKEY)
            {
                // WParam carries the hotkey id: the open id brings the window back, and the
                // new-task id opens a new task.
                switch ((int)m.WParam)
                {
                    case OPEN_HOT_KEY_ID:
                        this.OpenFromSystemTrayCommand();
                        return;

                    case NEW_HOT_KEY_ID:
                        this.NewTaskCommand(false);
                        return;

                }
                // A hotkey message with an unknown id also returns here, without reaching the base
                // WndProc.
                return;
            }
            base.WndProc(ref m);
        }

        private void hotKeysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HotKeysCommand();
        }

    }
}
