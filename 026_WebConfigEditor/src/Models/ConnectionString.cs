/*
 * Wraps one element of the connection strings section and reads and writes its "name" and
 * "connectionString" attributes directly on that node through the base class helpers, so every
 * edit lands in the shared document at once. SetUniqueName renames the element against a
 * collection by adding a numbered copy suffix. Clone copies the node and binds the copy to the
 * same document, ready to be appended by the collection's Add.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
    /// <summary>
    /// ConnectionString
    /// </summary>
    public class ConnectionString : XmlWorker, ICloneable
    {
        #region Инициализация
        /// <summary>
        /// Holds the element whose attributes back Name and Value; it is null when the constructor
        /// received something that is not an XmlNode.
        /// </summary>
        private XmlNode _node;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="document">XML-документ</param>
        public ConnectionString(IXPathNavigable node, IXPathNavigable document)
            : base(document)
        {
            // The "as" cast yields null rather than throwing for other IXPathNavigable
            // implementations.
            this._node = node as XmlNode;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return GetAttributeValue(this._node, "name");
            }
            set
            {
                SetAttributeValue(this._node, "name", value);
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        public string Value
        {
            get
            {
                return GetAttributeValue(this._node, "connectionString");
            }
            set
            {
                SetAttributeValue(this._node, "connectionString", value);
            }
        }

        /// <summary>
        /// XML-узел
        /// </summary>
        public IXPathNavigable Node
        {
            get
            {
                return this._node;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Установка уникального имени элемента
        /// </summary>
        /// <param name="connectionStrings">Коллекция</param>
        public void SetUniqueName(ConnectionStringCollection connectionStrings)
        {
            if (connectionStrings == null)
            {
                return;
            }

            // Example: with "Main" already in the collection, the loop tries "Main - копия 2",
            // then "Main - копия 3", and so on until the collection has no item with that name; a
            // name not in the collection is kept unchanged.
            var name = this.Name;
            var num = 2;
            while (connectionStrings[name] != null)
            {
                // The suffix is always built from the unchanged this.Name, so the tries do not
                // pile up as "Main - копия 2 - копия 3".
                name = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} - копия {1}",
                    new object[] { this.Name, num.ToString(CultureInfo.InvariantCulture) });
                ++num;
            }
            // The attribute is written only once, after the loop, so the lookups above compare
            // against the old name still stored on the node.
            this.Name = name;
        }
        #endregion

        #region Реализация ICloneable
        /// <summary>
        /// Клонирование текущего экземпляра
        /// </summary>
        /// <returns>Клонированный экземпляр</returns>
        public object Clone()
        {
            // XmlNode.Clone makes a deep copy that has no parent but keeps the same owner
            // document, so it can later be appended into this document.
            return new ConnectionString((this.Node as XmlNode).Clone(), this._document);
        }
        #endregion
    }
}
