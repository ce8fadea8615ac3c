/*
 * Abstract source of ranking tables: a count and each table's title.
 */
namespace valdaria
{
  public abstract class IRankings
  {
    public abstract int GetNbTables ();

    public abstract string GetTableTitle (int table_id);
  }
}
