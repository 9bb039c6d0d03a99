using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace EldeTec.Net.Toodledo
{
    /// <summary>
    /// Gets, adds, edits and deletes one kind of item (tasks or notes) with the session key.
    /// </summary>
    public abstract class DataService<T>
    {
        readonly string kind;

        protected DataService(string kind, string key)
        {
            this.kind = kind;
            Key = key;
        }

        public string Key { get; set; }

        /// <summary>
        /// The items modified after the given Unix time (0: all).
        /// </summary>
        protected List<T> Get(double modifiedAfter)
        {
            return Toodledo.ToList<T>(Toodledo.Call(kind + "/get", "key", Key, "modafter", modifiedAfter.ToString("R")));
        }

        /// <summary>
        /// The items deleted after the given Unix time; only their IDs are filled in.
        /// </summary>
        protected List<T> GetDeleted(double after)
        {
            return Toodledo.ToList<T>(Toodledo.Call(kind + "/deleted", "key", Key, "after", after.ToString("R")));
        }

        protected void Delete(int[] ids)
        {
            Toodledo.Call(kind + "/delete", "key", Key, "ids", Toodledo.ToJson(ids));
        }

        /// <summary>
        /// One answer per item, in request order: the item as the service now holds it, or a
        /// ToodleException. Null when the service cannot be reached.
        /// </summary>
        protected List<object> Send(string verb, List<T> items)
        {
            object answer;
            try
            {
                answer = Toodledo.Call(kind + "/" + verb, "key", Key, "items", Toodledo.ToJson(items));
            }
            catch (WebException)
            {
                return null;
            }
            List<object> result = new List<object>();
            foreach (object item in (IEnumerable)answer)
                result.Add((object)Toodledo.AsError(item) ?? Toodledo.ToItem<T>(item));
            return result;
        }
    }

    public class TaskDataService : DataService<Task>
    {
        public TaskDataService(string key)
            : base("tasks", key)
        {
        }

        public List<Task> GetTasks()
        {
            return Get(0);
        }

        public List<Task> GetTasks(double modifiedAfter)
        {
            return Get(modifiedAfter);
        }

        public List<Task> GetDeletedTasks(double after)
        {
            return GetDeleted(after);
        }

        public void DeleteTasks(int[] ids)
        {
            Delete(ids);
        }

        public List<object> AddTasks(List<Task> tasks)
        {
            return Send("add", tasks);
        }

        public List<object> EditTasks(List<Task> tasks)
        {
            return Send("edit", tasks);
        }
    }

    public class NoteDataService : DataService<Note>
    {
        public NoteDataService(string key)
            : base("notes", key)
        {
        }

        public List<Note> GetNotes()
        {
            return Get(0);
        }

        public List<Note> GetNotes(double modifiedAfter)
        {
            return Get(modifiedAfter);
        }

        public List<Note> GetDeletedNotes(double after)
        {
            return GetDeleted(after);
        }

        public void DeleteNotes(int[] ids)
        {
            Delete(ids);
        }

        public List<object> AddNotes(List<Note> notes)
        {
            return Send("add", notes);
        }

        public List<object> EditNotes(List<Note> notes)
        {
            return Send("edit", notes);
        }
    }
}
