/*
 * Declares SqlHelper, a class with no members, beside a SQLite import.
 */
using System.Data.SQLite;

namespace WiDataCache
{
    class SqlHelper
    {
    }
}
