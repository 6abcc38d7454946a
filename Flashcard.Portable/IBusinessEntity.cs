/*
 * Contract for entities identified by a read-write integer Id.
 */
namespace Flashcard.Portable {
	public interface IBusinessEntity {
		int Id { get;set;}
	}
}
