/*
 * Data types that the JSON serializer fills from the service's answers and writes into its
 * requests, plus the exception that Toodledo.AsError builds from an error answer. Property names
 * are the keys that ToItem and ToJson map, so renaming a property changes what is read or sent.
 */
using System;

namespace EldeTec.Net.Toodledo
{
    /// <summary>
    /// An error answer of the sync service ({"error": text, "code": n}).
    /// </summary>
    public class ToodleException : Exception
    {
        /// <summary>
        /// The answer's "code", or 0 when the answer has none.
        /// </summary>
        public int errorID;

        public ToodleException(string error, int errorID)
            : base(error)
        {
            // Error holds the same text as Message; RenewToken keeps it as the last error.
            Error = error;
            this.errorID = errorID;
        }

        public string Error { get; private set; }
    }

    /// <summary>
    /// The account's last change times, Unix seconds UTC.
    /// </summary>
    public class AccountInfo
    {
        /// <summary>
        /// GetAccountInfo copies this into Toodledo.ProAccount, which decides whether BaseUrl uses
        /// https.
        /// </summary>
        public bool Pro { get; set; }
        public double LastTaskEdit { get; set; }
        public double LastTaskDelete { get; set; }
        public double LastFolderEdit { get; set; }
        public double LastContextEdit { get; set; }
        public double LastGoalEdit { get; set; }
        public double LastNotebookEdit { get; set; }
        public double LastNotebookDelete { get; set; }
    }

    public class Context
    {
        /// <summary>
        /// After contexts/add, Toodledo.AddContext overwrites this with the ID the service
        /// assigned.
        /// </summary>
        public int ID { get; set; }
        public string Title { get; set; }
    }

    public class Folder
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public bool Private { get; set; }
        public bool Archived { get; set; }
    }

    public class Goal
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public int ContributesID { get; set; }
        public int Level { get; set; }
        public bool Archived { get; set; }
    }

    /// <summary>
    /// A task as the service holds it; dates are Unix seconds, Ref is the absolute value of an
    /// unsynced local ID.
    /// </summary>
    public class Task
    {
        public int ID { get; set; }
        public int Ref { get; set; }
        public int ContextID { get; set; }
        public int FolderID { get; set; }
        public int GoalID { get; set; }
        public int ParentID { get; set; }
        public int Length { get; set; }
        public int Priority { get; set; }
        public int RepeatFrom { get; set; }
        public int Status { get; set; }
        public int Reminder { get; set; }
        public int Order { get; set; }
        public int Children { get; set; }
        /// <summary>
        /// All of these are Unix seconds as doubles; Toodledo.ConvertFromUnixTimestamp turns 0 into
        /// DateTime.MinValue.
        /// </summary>
        public double Added { get; set; }
        public double Modified { get; set; }
        public double DueDate { get; set; }
        public double DueTime { get; set; }
        public double StartDate { get; set; }
        public double StartTime { get; set; }
        public double Completed { get; set; }
        public bool Star { get; set; }
        public string Repeat { get; set; }
        public string Title { get; set; }
        public string Tag { get; set; }
        public string Note { get; set; }
    }

    public class Note
    {
        public int ID { get; set; }
        /// <summary>
        /// Holds the absolute value of an unsynced local ID, as for Task.
        /// </summary>
        public int Ref { get; set; }
        public int FolderID { get; set; }
        public double Added { get; set; }
        public double Modified { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
