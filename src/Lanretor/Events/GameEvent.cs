/*
 * An empty class with no members, state or behavior.
 */
using UnityEngine;

namespace Lanretor.Events
{
  public class GameEvent
  {
  }
}
