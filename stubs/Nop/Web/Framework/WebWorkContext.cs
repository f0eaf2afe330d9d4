// Stand-in for nopCommerce: Nop.Web.Framework.WebWorkContext.

using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Services.Customers;
using Nop.Services.Localization;

namespace Nop.Web.Framework;

/// <summary>
/// Represents work context for web application: the current customer is kept in a cookie
/// (a guest customer is made when there is none) and the working language is the first published language
/// </summary>
public partial class WebWorkContext : IWorkContext
{
    #region Constants

    /// <summary>
    /// Gets the name of the cookie that keeps the customer GUID
    /// </summary>
    protected const string CustomerCookieName = ".Nop.Customer";

    #endregion

    #region Fields

    protected readonly ICustomerService _customerService;
    protected readonly IHttpContextAccessor _httpContextAccessor;
    protected readonly ILanguageService _languageService;

    protected Customer _cachedCustomer;
    protected Language _cachedLanguage;

    #endregion

    #region Ctor

    public WebWorkContext(ICustomerService customerService,
        IHttpContextAccessor httpContextAccessor,
        ILanguageService languageService)
    {
        _customerService = customerService;
        _httpContextAccessor = httpContextAccessor;
        _languageService = languageService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Set the customer GUID in the HTTP cookie of the current request
    /// </summary>
    /// <param name="customerGuid">Guid of the customer</param>
    protected virtual void SetCustomerCookie(Guid customerGuid)
    {
        var response = _httpContextAccessor.HttpContext?.Response;
        if (response == null || response.HasStarted)
            return;

        response.Cookies.Append(CustomerCookieName, customerGuid.ToString(), new CookieOptions
        {
            HttpOnly = true,
            Expires = DateTime.Now.AddHours(24 * 365)
        });
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the current customer
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the current customer</returns>
    public virtual async Task<Customer> GetCurrentCustomerAsync()
    {
        //whether there is a cached value
        if (_cachedCustomer != null)
            return _cachedCustomer;

        //the customer of the cookie
        var customerCookie = _httpContextAccessor.HttpContext?.Request.Cookies[CustomerCookieName];
        if (Guid.TryParse(customerCookie, out var customerGuid))
        {
            var customer = await _customerService.GetCustomerByGuidAsync(customerGuid);
            if (customer is { Deleted: false, Active: true })
            {
                _cachedCustomer = customer;
                return _cachedCustomer;
            }
        }

        //create guest if not exists
        await SetCurrentCustomerAsync();

        return _cachedCustomer;
    }

    /// <summary>
    /// Sets the current customer
    /// </summary>
    /// <param name="customer">Current customer</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task SetCurrentCustomerAsync(Customer customer = null)
    {
        customer ??= await _customerService.InsertGuestCustomerAsync();

        SetCustomerCookie(customer.CustomerGuid);
        _cachedCustomer = customer;
    }

    /// <summary>
    /// Gets current user working language
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the working language</returns>
    public virtual async Task<Language> GetWorkingLanguageAsync()
    {
        _cachedLanguage ??= (await _languageService.GetAllLanguagesAsync()).FirstOrDefault();

        return _cachedLanguage;
    }

    #endregion
}
