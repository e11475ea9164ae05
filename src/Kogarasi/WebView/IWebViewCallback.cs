/*
 * Receives notices that a web view load started, finished or failed, each with the URL passed in.
 */
using UnityEngine;

namespace Kogarasi.WebView {
	public interface IWebViewCallback {
		void onLoadStart(string url);
		void onLoadFinish(string url);
		void onLoadFail(string url);
	}
}
