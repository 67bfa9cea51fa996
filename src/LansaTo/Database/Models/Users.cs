using UnityEngine;
using SQLite4Unity3d;

namespace LansaTo.Database.Models
{
    public class Users
    {
        /// <summary>
        /// Id is a property because SQLite4Unity3d maps properties to columns, and only properties
        /// can carry these attributes.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Properties, so each is stored as a column of its own name.
        /// </summary>
        public string      tokenSession { get; set; }
        public string      tokenAWS { get; set; }
        public string         accountType { get; set; }
        public string      email { get; set; }
        public string      hash_password { get; set; }
    }
}
