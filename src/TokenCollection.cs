/*
 * Stores template token items in a dictionary keyed by the token name in lower case, so the
 * indexer and Add treat names without regard to case.
 */
using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    public class TokenCollection
    {
        private Dictionary<string, TokenItem> _TokenItem = new Dictionary<string, TokenItem>();

        public TokenItem this[string Token]
        {
            get
            {
                // Throws KeyNotFoundException when no token with that name exists.
                return _TokenItem[Token.ToLower()];
            }
            set
            {
                _TokenItem[Token.ToLower()] = value;
            }
        }

        /// <summary>
        /// Looks up the key as given, so it matches a stored token only when the caller passes it
        /// in lower case.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return _TokenItem.ContainsKey(key);
        }


        public int Count { get { return _TokenItem.Count; } }

        /// <summary>
        /// Returns the new count and throws when a token with the same lowered name already exists.
        /// </summary>
        public int Add(TokenItem __TokenItem)
        {
            _TokenItem.Add(__TokenItem.Token.ToLower(), __TokenItem);
            return _TokenItem.Count;
        }

        public List<TokenItem> ToList()
        {
            // Items come back in the dictionary's enumeration order.
            List<TokenItem> Items = new List<TokenItem>();

            foreach (string k in _TokenItem.Keys) {
                Items.Add(_TokenItem[k]);
            }

            return Items;
        }
    }
}
