/*
 * Exception type carrying no message or data of its own.
 */
using System;

namespace Redemption {
	public class RedemptionException : System.Exception {
		public RedemptionException() {}
	}
}
