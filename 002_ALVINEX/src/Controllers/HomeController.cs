/*
 * Serves the home, privacy, error and permission pages, all behind authentication, and keeps no
 * state beyond a logger.
 */
using System.Diagnostics;

using Microsoft.AspNetCore.Mvc;

using ALVINEX.Models;
using Microsoft.AspNetCore.Authorization;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;

        public HomeController(ILogger<HomeController> logger)
        {
            _logger = logger;
        }

        public IActionResult Index()
        {
            return View();
        }

        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Shows the current activity id when tracing is active and the request's trace
            // identifier otherwise, with caching disabled so each error shows its own id.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }

        public IActionResult Permission()
        {
            return View();
        }
    }
}
