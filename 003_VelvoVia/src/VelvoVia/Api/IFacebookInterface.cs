/*
 * Platform contract for Facebook login, logout, sharing and login-state checks; login reports
 * through three callbacks.
 */
using System;

namespace VelvoVia
{
	public interface IFacebookInterface
	{
		void StartLogin(Action<string, string> callback, Action<string> failCallback, Action cancelCallback);
		void Logout();
		void Share(string message, string urlString);
		bool IsLoggedIn();
	}
}
