/*
 * Row type for an SQLite table mapped through attributes; Id is the auto-incremented primary key,
 * and ToString prints all four columns.
 */
using SQLite4Unity3d;
using UnityEngine;

public class Person {

	[PrimaryKey, AutoIncrement]
	public int Id { get; set; }
	public string Name { get; set; }
	public string Surname { get; set; }
	public int Age { get; set; }

	public override string ToString ()
	{
		return string.Format ("[Person: Id={0}, Name={1},  Surname={2}, Age={3}]", Id, Name, Surname, Age);
	}
}
