/*
 * Serializable reply model carrying a single public created flag.
 */
using System;


namespace LansaTo.API.Models
{
    [Serializable]
    public class CreatedResponse
    {
        public bool created;

        public CreatedResponse()
        {
        }
    }
}
