using System.Collections;

namespace System.Windows.Forms
{
    /// <summary>
    /// Ordered list behind control and strip item collections; InnerList holds the elements.
    /// </summary>
    public class ArrangedElementCollection : IEnumerable
    {
        internal ArrangedElementCollection()
        {
        }

        public virtual bool IsReadOnly => false;

        public ArrayList InnerList { get; } = new ArrayList();

        public int Count => InnerList.Count;

        public IEnumerator GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }
    }
}
