using System.Collections.ObjectModel;

namespace TrayWasher.Models
{
    /// <summary>
    /// An ObservableCollection that drops its oldest items once an add takes it past maxSize.
    /// </summary>
    public class LimitedSizeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly int _maxSize;

        public LimitedSizeObservableCollection(int maxSize)
        {
            _maxSize = maxSize;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            while (Count > _maxSize)
            {
                RemoveAt(0);
            }
        }
    }
}
