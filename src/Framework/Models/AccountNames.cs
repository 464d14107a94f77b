using System;

namespace Framework.Models
{
    /// <summary>
    /// JSON typed class to contain information
    /// returned after an account search
    /// </summary>
    /// 
    public class AccountNames
    {
        /// <summary>
        /// A public field rather than a property. It holds the account names returned by a search.
        /// </summary>
        public String[] names;
    }
}
