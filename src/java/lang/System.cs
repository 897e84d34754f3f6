/*
 * currentTimeMillis returns whole milliseconds since the Unix epoch, computed from
 * DateTime.UtcNow.
 */
using System;

namespace java.lang {
internal class System {
	public System() {
	}
	
	public static long currentTimeMillis() {
		return (long)(global::System.DateTime.UtcNow - new global::System.DateTime(1970, 1, 1)).TotalMilliseconds;
	}
}
}//namespace java.lang
