using System.Threading;
namespace Pathfinding.Util {
	/** Manages a simple lock free stack.
	 * For use in a single-consumer, multiple-producer situation.
	 */
	public class LockFreeStack {
		public Path head;
		
		public LockFreeStack () {
			
		}
		

		
		/** Pushes path \a p to the stack. \a p is set as head of the stack.
		 * This method may be executed in a concurrent setting
		 */
		public void Push (Path p) {
			
#pragma warning disable 420
			while (true) {
				p.next = head;
				// The swap only succeeds if head still equals p.next. If another producer pushed
				// first, p is relinked to the new head and the push is retried.
				Path oldHead = Interlocked.CompareExchange (ref head, p, p.next);
				if (oldHead == p.next) {
					break;
				}
			}
#pragma warning restore 420
		}
		
		/** Pops and returns all paths in the stack.
		 * This stack is apparently intended to work optimally for single-consumer, multiple-producer situations, in which case this method should only be called by the consumer (if it's thread unsafe).
		 * For multiple-producer, multiple-consumer situations, this method could however be changed to only pop the head and it should still be thread safe.
		 */
		public Path PopAll () {
			// The whole chain is detached in one atomic step. It comes back linked through next,
			// newest first, or null if the stack is empty.
			return Interlocked.Exchange (ref head, null);
		}
	}
}
