/*
 * Event data carrying one integer, set by the constructor. Integer is a public mutable field, so
 * any handler that receives these arguments can change the value that later handlers see.
 */
using System;

namespace ZeroGame
{
    #region IntEventArgs Class
    /// <summary>
    /// IntEventArgs encapsulates an integer.
    /// </summary>
    public class IntEventArgs : EventArgs
    {
        #region Public Fields

        /// <summary>
        /// An integer representing the event.
        /// </summary>
        public int Integer;

        #endregion

        #region Constructors and Finalizers

        /// <summary>
        /// Initializes a new instance of the IntEventArgs class.
        /// </summary>
        /// <param name="integer">An integer representing the event</param>
        public IntEventArgs(int integer)
        {
            this.Integer = integer;
        }

        #endregion
    }
    #endregion
}
