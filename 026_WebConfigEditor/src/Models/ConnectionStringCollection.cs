/*
 * Keeps a list of ConnectionString wrappers over the add elements under
 * configuration/connectionStrings in the document held by the base class. Load walks those
 * elements and wraps each one that has a name not yet in the list, so the list holds at most one
 * wrapper per name and never clears itself. Add and Remove keep the list and the document in step
 * by appending or detaching the element along with the list entry. Import and InitializeDefault
 * change the document first and then call Load, which adds only newly seen names and keeps
 * existing wrappers. Export copies the add elements into another document under newly built parent
 * elements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
    /// <summary>
    /// ConnectionStringCollection
    /// </summary>
    public class ConnectionStringCollection : XmlWorker, IEnumerable<ConnectionString>
    {
        #region Константы
        /// <summary>
        /// XPath paths are evaluated from the document node, so configuration must be the root
        /// element.
        /// </summary>
        private const string ПутьКоллекции = "configuration/connectionStrings";
        private const string ПутьЭлементовКоллекции = "configuration/connectionStrings/add";
        #endregion

        #region Инициализация
        /// <summary>
        /// Filled in document order by Load and then in call order by Add; the indexer by position
        /// follows this order.
        /// </summary>
        private List<ConnectionString> _connectionStrings = new List<ConnectionString>();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="document">XML-документ</param>
        public ConnectionStringCollection(IXPathNavigable document)
            : base(document)
        {
            // The list is filled once at construction; later changes to the document made
            // elsewhere show up only after another Load.
            this.Load();
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Количество элементов коллекции
        /// </summary>
        public int Count
        {
            get
            {
                return this._connectionStrings.Count;
            }
        }

        /// <summary>
        /// Элемент коллекции по позиции
        /// </summary>
        /// <param name="index">Позиция элемента</param>
        /// <returns>Элемент коллекции</returns>
        public ConnectionString this[int index]
        {
            get
            {
                return this._connectionStrings[index];
            }
        }

        /// <summary>
        /// Элемент коллекции по названию
        /// </summary>
        /// <param name="name">Название элемента</param>
        /// <returns>Элемент коллекции</returns>
        public ConnectionString this[string name]
        {
            get
            {
                // Linear search with exact, case-sensitive comparison; the first match wins and
                // null means the name is free, which Load and SetUniqueName rely on.
                foreach (var item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Инициализация коллекции значениями по умолчанию
        /// </summary>
        public void InitializeDefault()
        {
            // Load runs afterwards because Initialize only changes the document; since Load never
            // clears the list, current wrappers stay and only names not yet present are added.
            this.Initialize(DefaultSettings.ConnectionStrings);
            this.Load();
        }

        /// <summary>
        /// Добавление элемента в коллекцию
        /// </summary>
        /// <param name="item">Добавляемый элемент</param>
        public void Add(ConnectionString item)
        {
            if (item != null)
            {
                // The connectionStrings section must already exist, as SelectSingleNode returns
                // null otherwise and the call throws; AppendChild also needs the node to belong to
                // this document, which nodes from ConnectionString.Clone do.
                var node = this._document.SelectSingleNode(ПутьКоллекции).AppendChild(item.Node as XmlNode);
                this._connectionStrings.Add(item);
            }
        }

        /// <summary>
        /// Импорт коллекции
        /// </summary>
        /// <param name="connectionStrings">Коллекция для импорта</param>
        public void Import(ConnectionStringCollection connectionStrings)
        {
            if (connectionStrings != null)
            {
                // Both root elements go to SmartMerge, and the list is reloaded only when it
                // returns true.
                if (this.SmartMerge(
                    connectionStrings._document.DocumentElement,
                    this._document.DocumentElement))
                {
                    // Reloading adds wrappers for merged elements with new names; merged elements
                    // whose names are already listed stay hidden behind the existing wrapper.
                    this.Load();
                }
            }
        }

        /// <summary>
        /// Установка уникальных имен элементов
        /// </summary>
        /// <param name="connectionStrings">Коллекция</param>
        public void SetUniqueNames(ConnectionStringCollection connectionStrings)
        {
            // Each item is checked against the given collection; passing this collection renames
            // every item, because each one finds itself by name.
            foreach (var item in this)
            {
                item.SetUniqueName(connectionStrings);
            }
        }

        /// <summary>
        /// Очистка коллекции
        /// </summary>
        public void Clear()
        {
            // RemoveAll empties the whole document, every other section included, not only the
            // connection strings.
            this._document.RemoveAll();
            this._connectionStrings.Clear();
        }

        /// <summary>
        /// Удаление элемента из коллекции
        /// </summary>
        /// <param name="item">Удаляемый элемент</param>
        public void Remove(ConnectionString item)
        {
            if (item != null)
            {
                // The list entry is removed first, and the XML element is detached only when the
                // item really was in the list, so a foreign item leaves the document untouched.
                var removed = this._connectionStrings.Remove(item);
                if (removed)
                {
                    XmlNode node = item.Node as XmlNode;
                    // The element must still have a parent, as ParentNode would otherwise be null.
                    XmlNode removedNode = node.ParentNode.RemoveChild(node);
                }
            }
        }
        #endregion

        #region Реализация IEnumerable
        /// <summary>
        /// Получение перечислителя коллекции
        /// </summary>
        /// <returns>Перечислитель коллекции</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._connectionStrings.GetEnumerator();
        }

        /// <summary>
        /// Получение перечислителя коллекции
        /// </summary>
        /// <returns>Перечислитель коллекции</returns>
        public IEnumerator<ConnectionString> GetEnumerator()
        {
            return this._connectionStrings.GetEnumerator();
        }
        #endregion

        #region Внутренняя логика
        /// <summary>
        /// Экспорт в XML-документ
        /// </summary>
        /// <param name="document">XML-документ</param>
        public void Export(IXPathNavigable document)
        {
            // Other IXPathNavigable implementations are ignored and nothing is written.
            if (!(document is XmlDocument))
            {
                return;
            }

            // Each returned node becomes the parent for the next call, building configuration and
            // then connectionStrings beneath it.
            var configurationNode = SmartCreateNode(document, document, "configuration") as XmlNode;
            var itemNode = SmartCreateNode(document, configurationNode, "connectionStrings") as XmlNode;

            // ExportNodeList gets the target node and the add element path.
            ExportNodeList(document, itemNode, ПутьЭлементовКоллекции);
        }

        private void Load()
        {
            foreach (XmlNode item in this.GetElementList(ПутьЭлементовКоллекции))
            {
                // Elements without a name attribute are skipped; they stay in the document but
                // never get a wrapper.
                var nameAttribute = item.Attributes["name"];
                if (nameAttribute != null)
                {
                    // With two elements named "A", only the first in document order is wrapped and
                    // the second cannot be edited through this collection.
                    if (this[nameAttribute.Value] == null)
                    {
                        this._connectionStrings.Add(new ConnectionString(item, this._document));
                    }
                }
            }
        }
        #endregion
    }
}
