/*
 * Base entity that gives a stored object an auto-incrementing integer primary key named Id.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using Microsoft.WindowsAzure.MobileServices;
using SQLite.Net.Attributes;

namespace Flashcard.Portable
{
	public class BusinessEntityBase : IBusinessEntity
	{
    [AutoIncrement]
    [PrimaryKey]
    public int Id { get; set; }
		
	}
}
