/*
 * Holds the named objects that scripts can reach; the game publishes the held gun as "gun".
 */
using System.Collections.Generic;

namespace ZeroGame
{
    public class ScriptingEngine
    {
        private Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Publishes an object under a name, replacing whatever was published under it before.
        /// </summary>
        public void AddGlobal(string name, object value)
        {
            globals[name] = value;
        }
    }
}
