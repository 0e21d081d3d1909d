/*
 * Flags for Globals.Init: each names one service to fetch from the WorkItem.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
  [Flags]
  public enum InitType
  {
    CCManager = 1,
    ConfigDbManager = 2,
    ConnectionManager = 4,
    SqlAdmin = 8,
    SecurityManager = 16,
    Dimitra = 32
  }
}
