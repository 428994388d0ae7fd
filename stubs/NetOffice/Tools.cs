// Stand-in for NetOffice's add-in base and ribbon types, and the 1-based collections of its
// wrappers. The host creates the add-in, hands it the Application through Connect (as Office's
// OnConnection and OnStartupComplete do) and calls its ribbon callbacks by name.
using System;
using System.Collections;
using System.Collections.Generic;
using NetOffice.PowerPointApi;

namespace NetOffice
{
    public class COMCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index] => items[index - 1];

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
    }
}

namespace NetOffice.PowerPointApi.Tools
{
    public abstract class COMAddin
    {
        public Application Application { get; private set; }

        public event Action OnStartupComplete;

        public void Connect(Application application)
        {
            Application = application;
            OnStartupComplete?.Invoke();
        }

        public virtual string GetCustomUI(string RibbonID) => null;
    }
}
