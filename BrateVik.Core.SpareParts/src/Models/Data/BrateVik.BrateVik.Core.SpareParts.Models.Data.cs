/*
 * SQLite table mappings for spare-parts navigation: nodes, their per-language titles,
 * node-to-product links, products with localized texts, legacy product types, and a URL-to-node
 * lookup. Entity types share an integer Id key, and locale types share a string key built from Id
 * and language, so each locale row holds one translation.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.SpareParts.Models.Data
{
    #region Base

    public abstract class Entity
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }
    }

    /// <summary>
    /// Key is "{Id}@{Language}", built on first read and then kept, e.g. Id 42 and Language "de"
    /// give "42@de"; changing Id or Language after Key was read or assigned does not update it.
    /// </summary>
    public abstract class EntityLocale
    {
        [PrimaryKey]
        [Column("Key")]
        public string Key
        {
            get => _key ?? (_key = $"{Id}@{Language}");
            set => _key = value;
        }

        [Indexed]
        [Column("Id")]
        public int Id { get; set; }

        [Indexed]
        [Column("Lang")]
        public string Language { get; set; }

        private string _key;
    }

    #endregion Base

    [Table("NavigationNodes")]
    public class NavigationNode : Entity
    {
        public NavigationNode()
        {

        }

        /// <summary>
        /// Builds an in-memory tree whose children live only in Nodes, which is neither stored nor
        /// serialized.
        /// </summary>
        public NavigationNode(int id, string title, params NavigationNode[] nodes)
        {
            Id = id;
            Title = title;
            Nodes = nodes;
        }

        [Column("Title")]
        public string Title { get; set; }

        [Column("Description")]
        public string Description { get; set; }

        [Ignore]
        [JsonIgnore]
        public NavigationNode[] Nodes { get; set; }

        [Obsolete]
        [JsonIgnore]
        [Column("Nest")]
        public bool Nest { get; set; }

        /// <summary>
        /// These lists are stored as single text columns rather than as separate tables.
        /// </summary>
        [Column("CategoryIds")]
        public virtual string CategoryIdsCsv { get; set; }

        [Column("Applications")]
        public virtual string ApplicationsCsv { get; set; }

        [Column("ComponentIds")]
        public virtual string ComponentIdsCsv { get; set; }

        [Column("ProductCodeNumbers")]
        public virtual string ProductCodeNumbersCsv { get; set; }

        [Column("NodeType")]
        public string NodeType { get; set; }

        /// <summary>
        /// Has no Column attribute, so the column takes the property name.
        /// </summary>
        public int? UnambiguityParentId { get; set; }
    }

    [Table("NavigationNodeLocales")]
    public class NavigationNodeLocale : EntityLocale
    {
        [Column("Title")]
        public string Title { get; set; }
    }

    /// <summary>
    /// Link table without a primary key; one node can map to many products, and lookups by node go
    /// through the index.
    /// </summary>
    [Table("NavigationNodeProducts")]
    public class NavigationNodeProduct
    {
        [Indexed]
        [Column("NavigationNodeId")]
        public int NavigationNodeId { get; set; }

        [Column("ProductId")]
        public int ProductId { get; set; }
    }

    [Table("Products")]
    public class Product : Entity
    {
        public Product()
        {
            
        }

        [Column("Headline")]
        public string Headline { get; set; }

        [Column("Description")]
        public string Description { get; set; }

        [Column("TypeId")]
        public int? TypeId { get; set; }

        [Column("CodeNumber")]
        public string CodeNumber { get; set; }

        [Column("PthPath")]
        public string PthPath { get; set; }
    }

    [Table("ProductLocales")]
    public class ProductLocale : EntityLocale
    {
        [Column("Headline")]
        public string Headline { get; set; }

        [Column("Description")]
        public string Description { get; set; }
    }

    [Obsolete]
    [Table("ProductTypes")]
    public class ProductType : Entity
    {
        [Column("Type")]
        public string Type { get; set; }
    }

    [Obsolete]
    [Table("ProductTypeLocales")]
    public class ProductTypeLocale : EntityLocale
    {
        [Column("Type")]
        public string Type { get; set; }
    }

    [Table("Urls")]
    public class UrlMap
    {
        public UrlMap() { }

        /// <summary>
        /// Builds a row from a URL-to-node-id pair, e.g. ("/pumps", 17) gives Url "/pumps" and
        /// NavigationNodeId 17.
        /// </summary>
        public UrlMap(KeyValuePair<string, int> item)
        {
            Url = item.Key;
            NavigationNodeId = item.Value;
        }

        /// <summary>
        /// Url is the primary key, so each URL maps to at most one node.
        /// </summary>
        [Column("Url"), PrimaryKey, MaxLength(2000)]
        public string Url { get; set; }

        [Column("NavigationNodeId")]
        public int NavigationNodeId { get; set; }
    }
}
