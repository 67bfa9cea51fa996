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
        /// These are public fields, not properties, so they may not be stored as columns.
        /// </summary>
        public string      tokenSession;
        public string      tokenAWS;
        public string         accountType;
        public string      email;
        public string      hash_password;
    }
}
