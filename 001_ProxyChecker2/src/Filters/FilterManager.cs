/*
 * Holds the user's filters and the catalogue of available filter items, and persists the filters
 * to an XML file at PathToFilters. LoadFilters replaces the list from the file and raises
 * OnFiltersChanged. SaveFilters writes every filter into a fresh Filters document, and
 * GetFiltersForLabels picks the enabled filters that apply to a given set of labels. Replacing
 * Filters through its setter also raises the change event, while direct list edits such as
 * InsertDefaultFilter do not.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using CommonTypes;
using NLog;
using ProxyChecker2.Properties;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters
{
    public class FilterManager : IDisposable
    {
        #region Data

        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filter item instances owned by the manager; Dispose disposes each one to release its
        /// cached controls.
        /// </summary>
        private readonly List<FilterItem> _availableItems = new List<FilterItem>();
        private readonly List<Filter> _filters = new List<Filter>();

        public List<string> DefaultFilterNames = new List<string>();

        #endregion

        #region Events

        public event EventHandler OnFiltersChanged;

        internal void InvokeFiltersChanged()
        {
            // Passes null instead of an EventArgs instance, so handlers must not read the
            // argument.
            OnFiltersChanged?.Invoke(this, null);
        }

        #endregion

        #region Properties

        public List<FilterItem> AvailableItems => _availableItems;

        public List<Filter> Filters
        {
            get { return _filters; }

            // Copies the given items into the existing list rather than keeping the caller's list,
            // so references already held to Filters stay valid.
            set
            {
                _filters.Clear();
                _filters.AddRange(value);

                InvokeFiltersChanged();
            }
        }

        public string PathToFilters { get; set; }

        #endregion

        #region Manager Methods

        private void ClearAvailableItems()
        {
            foreach (var item in _availableItems)
                item.Dispose();
        }

        public void Dispose()
        {
            ClearAvailableItems();
        }

        public bool ContainsFilterName(string filterName)
        {
            return GetFilterByName(filterName) != null;
        }

        public Filter GetFilterByName(string filterName)
        {
            // Returns the first filter with an exactly equal, case-sensitive name, or null when
            // none matches.
            return Filters.Find(f => (f.Name == filterName));
        }

        public List<Filter> GetFiltersForLabels(List<string> labels)
        {
            var result = new List<Filter>();
            // The manager itself is the lock object, and only this method takes it.
            lock (this)
            {
                foreach (var filter in Filters)
                {
                    if (!filter.IsEnabled) continue;

                    var filterLabels = filter.FilterLabels;
                    // A filter with an empty label string is returned whatever labels are passed,
                    // including null or none.
                    if (filterLabels == "")
                    {
                        result.Add(filter);
                    }
                    else if (labels!=null && labels.Count > 0)
                    {
                        // Labels are stored as one semicolon-separated string, e.g. "fast;eu"
                        // matches when "eu" is among the given labels.
                        var deviderList = filterLabels.SplitToList(";");
                        foreach (var label in labels)
                        {
                            if (deviderList.Contains(label)) result.Add(filter);
                        }
                    }         
                }
            }
            return result;
        }
        #endregion

        #region Save / Load Methods

        public void LoadFilters()
        {
            // проверяем пустое значение пути и его наличие
            if (string.IsNullOrEmpty(PathToFilters) || !File.Exists(PathToFilters))
                return;

            try
            {
                var filtersDoc = new XmlDocument();
                filtersDoc.Load(PathToFilters);

                if (filtersDoc.DocumentElement != null)
                {
                    // The old list is cleared only after the file has parsed into a document with
                    // a root element.
                    _filters.Clear();

                    foreach (XmlNode node in filtersDoc.DocumentElement.ChildNodes)
                    {
                        var filter = new Filter();
                        // Every child of the root is read as a filter; an exception from any one
                        // aborts the whole load.
                        filter.ReadNode(node);
                        _filters.Add(filter);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Debug level with message and stack trace and are otherwise
                // swallowed.
                _log.Debug(ProxyChecker2StringResources.ошибка_в_filtermanagerloadfilters, ex.Message, ex.StackTrace);
                _filters.Clear();  // в случае ошибки очищаем список фильтров
            }

            // Raised after both a successful and a failed load, but not when the path is empty or
            // the file is absent, since those cases return earlier.
            InvokeFiltersChanged();
        }

        public void SaveFilters()
        {
            if (string.IsNullOrEmpty(PathToFilters))
                return;

            try
            {
                var filtersDoc = new XmlDocument();
                // Starts from an empty Filters root each time, so nothing from the previous file
                // content is kept.
                filtersDoc.LoadXml("<Filters></Filters>");

                foreach (Filter filter in _filters)
                    filter.WriteNode(filtersDoc);

                // Overwrites the file at PathToFilters; any failure is logged and not rethrown.
                filtersDoc.Save(PathToFilters);
            }
            catch (Exception ex)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_filtermanagersavefilters, ex.Message, ex.StackTrace);
            }
        }

        public void InsertDefaultFilter(Filter filter)
        {
            if (filter == null) return;

            // Removing by name first keeps that name unique; the new filter then goes to the front
            // of the list, and no change event is raised.
            Filters.RemoveAll(item => item.Name == filter.Name);
            Filters.Insert(0,filter);          
        }

        #endregion
    }
}
