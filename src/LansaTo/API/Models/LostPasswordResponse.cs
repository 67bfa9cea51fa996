/*
 * Serializable reply model carrying a single public sent flag.
 */
using System;


namespace LansaTo.API.Models
{
    [Serializable]
    public class LostPasswordResponse
    {
        public bool sent;
    }
}
