/*
 * The grid's working modes as flags: view is none of the others; edit, select, modal (adds the
 * record-number column) and noSort can be combined.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
  [Flags]
  public enum EditMode
  {
    view = 0,
    edit = 1,
    select = 2,
    modal = 4,
    noSort = 8
  }
}
