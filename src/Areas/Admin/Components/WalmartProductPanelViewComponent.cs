/*
 * Renders a Walmart panel on the admin product-details page. It shows one section for each active,
 * non-hidden Walmart account. For an account where the product already has listings, the section
 * shows those listings. Where it has none, the section shows the first reason found why the
 * product cannot be listed. The zone, model and permission checks match the order panel's. The
 * panel is also hidden when the product cannot be loaded or no account is active. GTIN
 * availability does not depend on the account, so it is worked out once before the account loop.
 * The per-customer collapse flag goes to the view through ViewBag.
 */
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Factories;
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Components;

/// <summary>
/// Walmart panel shown on the admin product-details page
/// </summary>
public class WalmartProductPanelViewComponent : NopViewComponent
{
    #region Fields

    protected readonly IGenericAttributeService _genericAttributeService;
    protected readonly IPermissionService _permissionService;
    protected readonly IProductAttributeService _productAttributeService;
    protected readonly IProductService _productService;
    protected readonly IStoreMappingService _storeMappingService;
    protected readonly IWorkContext _workContext;
    protected readonly WalmartAccountService _accountService;
    protected readonly WalmartListingBuilder _listingBuilder;
    protected readonly WalmartListingService _listingService;
    protected readonly WalmartLogService _logService;
    protected readonly WalmartModelFactory _modelFactory;

    #endregion

    #region Ctor

    public WalmartProductPanelViewComponent(IGenericAttributeService genericAttributeService,
        IPermissionService permissionService,
        IProductAttributeService productAttributeService,
        IProductService productService,
        IStoreMappingService storeMappingService,
        IWorkContext workContext,
        WalmartAccountService accountService,
        WalmartListingBuilder listingBuilder,
        WalmartListingService listingService,
        WalmartLogService logService,
        WalmartModelFactory modelFactory)
    {
        _genericAttributeService = genericAttributeService;
        _permissionService = permissionService;
        _productAttributeService = productAttributeService;
        _productService = productService;
        _storeMappingService = storeMappingService;
        _workContext = workContext;
        _accountService = accountService;
        _listingBuilder = listingBuilder;
        _listingService = listingService;
        _logService = logService;
        _modelFactory = modelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Invokes the view component
    /// </summary>
    /// <param name="widgetZone">Widget zone name</param>
    /// <param name="additionalData">Additional data passed to the view</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
    {
        // Returns nothing outside the product-details zone and for an unsaved product whose Id is
        // 0.
        if (!widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock) || additionalData is not ProductModel productModel || productModel.Id == 0)
            return Content(string.Empty);

        if (!await _permissionService.AuthorizeAsync(WalmartPermissionProvider.Marketplace))
            return Content(string.Empty);

        var product = await _productService.GetProductByIdAsync(productModel.Id);

        // Accounts are fetched without hidden ones and then filtered to Active in memory. Two
        // accounts with one inactive leave a single section.
        var accounts = (await _accountService.GetAllAccountsAsync(showHidden: false)).Where(account => account.Active).ToList();
        // A missing product and an empty account list are both checked here, after both lookups
        // have run.
        if (product is null || !accounts.Any())
            return Content(string.Empty);

        var model = new ProductPanelModel
        {
            ProductId = product.Id,
            ProductName = product.Name,
            LogCount = await _logService.CountByProductAsync(product.Id)
        };

        var combinations = await _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id);
        // If the product has attribute combinations, hasGtin is true when any combination yields a
        // non-empty GTIN. Otherwise the product's own GTIN decides. For example, with three
        // combinations where only one has a GTIN, hasGtin is true.
        var hasGtin = combinations.Any()
            ? combinations.Any(combination => !string.IsNullOrEmpty(_listingBuilder.GetGtin(product, combination)))
            : !string.IsNullOrEmpty(_listingBuilder.GetGtin(product));

        foreach (var account in accounts)
        {
            // Listings are fetched for each product and account pair, so one product can have
            // listings under one account and none under another.
            var listings = await _listingService.GetListingsByProductAsync(product.Id, account.Id);
            var accountModel = new ProductPanelAccountModel
            {
                AccountId = account.Id,
                AccountName = WalmartModelFactory.GetAccountDisplayName(account)
            };

            // Reasons are set only when there are no listings. The checks run in order and the
            // first one that fails wins. A deleted grouped product gets the first message even if
            // it also lacks a SKU. If every check passes, IneligibilityReason is left unset.
            if (!listings.Any())
            {
                if (product.Deleted || product.ProductType != ProductType.SimpleProduct)
                    accountModel.IneligibilityReason = "Only active simple products are eligible for Walmart and this product is not eligible.";
                else if (!await _storeMappingService.AuthorizeAsync(product, account.StoreId))
                    accountModel.IneligibilityReason = "This product is not mapped to the store linked to this Walmart account.";
                else if (string.IsNullOrEmpty(_listingBuilder.GetSellerSku(account, product)))
                    accountModel.IneligibilityReason = "This product has no SKU to use as the Walmart Seller SKU.";
                else if (!hasGtin)
                    accountModel.IneligibilityReason = "This product has no GTIN so it cannot be listed on Walmart.";
            }

            foreach (var listing in listings)
            {
                // Each listing is turned into a view model by the model factory, with the product
                // passed along as context.
                accountModel.Listings.Add(await _modelFactory.PrepareListingModelAsync(listing, product));
            }

            // Every active account is added, even one with no listings, so the admin sees either
            // listings or a reason for each account.
            model.Accounts.Add(accountModel);
        }

        // The collapse flag is read from the current customer's generic attribute under the
        // HideProductBlock key. It is separate from the order panel's flag.
        ViewBag.HideBlock =
            await _genericAttributeService.GetAttributeAsync<bool>(await _workContext.GetCurrentCustomerAsync(), WalmartDefaults.HideProductBlock);

        return View(WalmartDefaults.ProductPanelViewPath, model);
    }

    #endregion
}
