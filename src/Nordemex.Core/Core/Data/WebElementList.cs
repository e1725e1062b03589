/*
 * A count-prefixed sequence of WebElement entries. The array constructor copies the array's items
 * into the list, and GetElementList returns the live list, so elements added later are also
 * written.
 */
using System.IO;
using System.Collections.Generic;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// List of web elements; on the stream: Int32 count and the elements.
    /// </summary>
    public class WebElementList : IStreamable
    {
        private List<WebElement> elements = new List<WebElement>();

        public WebElementList()
        {
        }

        /// <summary>
        /// A null array gives an empty list rather than an error.
        /// </summary>
        public WebElementList(WebElement[] items)
        {
            if (items != null) elements.AddRange(items);
        }

        public void AddElement(WebElement element) { elements.Add(element); }

        public List<WebElement> GetElementList() { return elements; }

        public int GetStreamSize()
        {
            int size = 4;
            foreach (WebElement e in elements) size += e.GetStreamSize();
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write(elements.Count);
            foreach (WebElement e in elements) e.ToStream(writer);
            return true;
        }

        /// <summary>
        /// Clears existing elements, then adds one new WebElement for each counted entry.
        /// </summary>
        public bool FromStream(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            elements.Clear();
            for (int i = 0; i < n; i++)
            {
                WebElement e = new WebElement();
                e.FromStream(reader);
                elements.Add(e);
            }
            return true;
        }
    }
}
