/*
 * Fills view data for two pages with an id from the request service and with counts from the
 * session service. Index uses only the services given to the constructor. About also looks both
 * services up through DependencyResolver.Current, so the page can show the injected id next to the
 * resolved one.
 */
using System;
using System.Web.Mvc;
using ValleFenMvcApplication.Models.Interface;

namespace ValleFenMvcApplication.Controllers
{
	public class HomeController : Controller
	{
		private readonly IRequestScopeService _requestScopeService;
		private readonly ISessionScopeService _sessionScopeService;

		public HomeController(ISessionScopeService sessionScopeService, IRequestScopeService requestScopeService)
		{
			_sessionScopeService = sessionScopeService;
			_requestScopeService = requestScopeService;
		}

		public ActionResult Index()
		{
			ViewBag.Message = "Welcome to ASP.NET MVC!";
			ViewBag.CurrentRequest = _requestScopeService.GetId();
			ViewBag.SessionCount = _sessionScopeService.GetSessionCount();
			ViewBag.SessionNumber = _sessionScopeService.GetCurrentSessionNumber();
			
			return View();
		}

		public ActionResult About()
		{
			var requestFromContainer = DependencyResolver.Current.GetService<IRequestScopeService>();
			var sessionScopeService = DependencyResolver.Current.GetService<ISessionScopeService>();

			ViewBag.CurrentRequest = _requestScopeService.GetId();
			// This matches the id on the line above only if the resolver returns the same instance
			// that the constructor received.
			ViewBag.CurrentRequestFromContainer = requestFromContainer.GetId();
			ViewBag.SessionCount = sessionScopeService.GetSessionCount();
			ViewBag.SessionNumber = sessionScopeService.GetCurrentSessionNumber();

			return View();
		}
	}
}
