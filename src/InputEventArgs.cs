/*
 * Event data carrying a single float magnitude set by the constructor; the field stays public and
 * writable afterwards.
 */
using System;

namespace ZeroGame {
  /// <summary>
  /// Contains information about a mouse wheel event.
  /// </summary>
  public class InputEventArgs : EventArgs {
    /// <summary>
    /// The magnitude of the mouse wheel movement.
    /// Positive numbers represents scrolling up, while negative represents
    /// scrolling down.
    /// </summary>
    public float Magnitude;
    public InputEventArgs(float magnitude) {
      this.Magnitude = magnitude;
    }
  }

}
