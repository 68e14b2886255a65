namespace WiSelection
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Helper for intializing simple Lists/Arrays.
    /// </summary>
    /// <typeparam name="T">Type of item.</typeparam>
    public class ArrayCollection<T>
    {
        /// <summary>
        /// The collection. 
        /// </summary>
        private ObservableCollection<T> _Collection = new ObservableCollection<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayCollection{T}"/> class. 
        /// </summary>
        public ArrayCollection() { }

        /// <summary>
        /// Adds an item to collection.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void AddItem(T item)
        {
            this.Collection.Add(item);
        }

        /// <summary>
        /// Gets underlying collection.
        /// </summary>
        public ObservableCollection<T> Collection
        {
            get
            {
                return this._Collection;
            }
        }

        /// <summary>
        /// Gets length of collection.
        /// </summary>
        public int length
        {
            get
            {
                return this._Collection.Count;
            }
        }
    }
}
