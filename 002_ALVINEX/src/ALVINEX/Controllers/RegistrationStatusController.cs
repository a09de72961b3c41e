using AutoMapper;
using TALTETRA;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using SixLabors.ImageSharp;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ALVINEX.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class RegistrationStatusController : Controller
    {
        private readonly HPADBContext _context;
        IWebHostEnvironment _env;

        public RegistrationStatusController(HPADBContext context, IWebHostEnvironment env)
        {
            _env = env;
            _context = context;
        }

        public async Task<IActionResult> Details(int id)
        {
            return View();
        }

        public async Task<IActionResult> Add()
        {
            ViewBag.Message = "";
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(RegistrationStatus item)
        {

            if (ModelState.IsValid)
            {
                ViewBag.Message = "";
                _context.RegistrationStatus.Add(item);
                await _context.SaveChangesAsync();

                return RedirectToAction("StatusList");
            }
            else
            {
                string messagelist = "";
                // Messages from all invalid fields are joined in order with no separator.
                foreach (var errorMessage in ModelState.Values.SelectMany(v => v.Errors))
                    messagelist += errorMessage.ErrorMessage;

                ViewBag.Message = "The following errors have been identified: " + messagelist;
                return View();
            }
        }

        public async Task<IActionResult> Edit(int id)
        {
            ViewBag.Message = "";
            // First throws when no status has this id, so an unknown id fails the request rather
            // than opening an empty form.
            return View(_context.RegistrationStatus.Where(a => a.StatusId == id).First());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(RegistrationStatus item)
        {
            try
            {
                // Update writes every column of the posted item, matched by its StatusId.
                _context.RegistrationStatus.Update(item);
                await _context.SaveChangesAsync();

                return RedirectToAction("StatusList");
            }
            catch (Exception ex)
            {
                // Any save failure keeps the admin on the form with the posted values and the
                // exception text.
                ViewBag.Message = ex.Message;
            }
            return View(item);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // The row is loaded before removal, so an unknown id throws here and nothing is
            // deleted.
            _context.RegistrationStatus.Remove(_context.RegistrationStatus.Where(a => a.StatusId == id).First());
            await _context.SaveChangesAsync();

            return RedirectToAction("StatusList");
        }

        public async Task<IActionResult> StatusList()
        {  
            // Every row is sent, and DataTables sorts on the client.
            return View("StatusList", _context.RegistrationStatus.ToList());
        }
    }
}
