/*
 * Wraps a remote EMS service as one C# method per remote operation on features, products and
 * download list items, and returns each response as T. Each method gathers its arguments into a
 * string-keyed parameter map and builds an HTTPSession<T> from a relative endpoint, the map, the
 * token, an HTTP verb and the member useSSL, then runs the request. The versioned methods
 * (suffixes 2_9, 3_0, 3_1) use the processRequest overload that hands back a status string and
 * fill the typed response through an out argument. They check that status with
 * EMSUtil.CheckForError and also pass it to the caller. The unversioned .xml methods use the
 * parameterless overload and check the response object itself, and the v2_7 product methods pass
 * product XML straight to processRequest. Every call builds its own map and session, so calls
 * share nothing but useSSL and need no particular order.
 */
using System;
using ValmevexWrappers.Util.ExceptionHandling;
using ValmevexWrappers.Util;
using ValmevexWrappers.Http;
using System.Collections.Generic;
using ValmevexWrappers.Http.Resource;
using System.Xml.Serialization;
using System.Web;

public partial class EMSWrapper<T>
{
    /// <summary>
    /// Creates a feature with PUT on the fixed v2_9 endpoint, and the definition travels only as
    /// the "featureXml" map entry. The status that processRequest returns is stored in the out
    /// parameter before EMSUtil.CheckForError is called, so the caller receives it exactly as the
    /// session produced it.
    /// </summary>
    public T createFeatureUsingfeatureXML2_9(EMSToken token, String featureXml, out String status)
    {
        // A new map is built on every call. Dictionary.Add throws ArgumentException on a repeated
        // key, so each key below may be added only once, while null string values are accepted.
        Dictionary<String, String> map = new Dictionary<String, String>();


        // A null featureXml is stored as a null value, because the map does not reject it and this
        // method does no check of its own.
        map.Add("featureXml", featureXml);



        // The first argument is a relative endpoint rather than a full address, and the verb and
        // useSSL are passed alongside it.
        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/feature.ws", map, token,
            "PUT", useSSL);
        // processRequest assigns this variable through its out parameter, so default(T) is only
        // what it holds until that call returns.
        T response = default(T);
        // In this overload the return value is the status text and the typed result arrives
        // through the out argument. The status, not the response, is what reaches the error check.
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Reads one feature with GET. featureId is used twice, as the "featureId" map entry and inside
    /// the path. Example: featureId 42 gives path "v2_9/ws/feature/42.ws" and map entry "42".
    /// </summary>
    public T getFeatureUsingfeatureId2_9(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        // A null id becomes an empty string instead of a missing key, so the "featureId" key is
        // present on every call.
        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        // Concatenating a null Int32? into a string contributes empty text, so a null id produces
        // the path "v2_9/ws/feature/.ws".
        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/feature/" + featureId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Updates a feature with POST on the same per-id path that the get uses. The map carries both
    /// the id and the new XML, so the id is sent twice, once in the path and once as a parameter.
    /// </summary>
    public T updateFeatureUsingfeatureIdandFeatureXML2_9(EMSToken token, Int32? featureId, String featureXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        // Null gives "" here, and the same null gives an empty segment in the path below.
        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");

        map.Add("featureXml", featureXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/feature/" + featureId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Deletes a feature by sending DELETE to the per-id path. It builds the path and map the same
    /// way as the get, so a null id behaves the same way.
    /// </summary>
    public T deleteFeature2_9(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/feature/" + featureId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Searches features with GET on a fixed endpoint, with every filter sent as a map entry. The
    /// signature order of the parameters differs from the order in which the keys are added, so
    /// callers must match arguments by position against the signature. Nullable paging values
    /// become "" when null, while string filters are passed through unchanged, including null.
    /// </summary>
    public T searchFeature2_9(EMSToken token, String refId2, String externalId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String featureName, String namespaceName, Int32? pageIndex, String featureVersion, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureName", featureName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        // Example: pageSize 25 is sent as "25", and null is sent as "".
        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalId", externalId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("featureVersion", featureVersion);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/searchFeature.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Same request shape as createFeatureUsingfeatureXML2_9, but the endpoint starts with the v3_0
    /// prefix.
    /// </summary>
    public T createFeatureUsingfeatureXML3_0(EMSToken token, String featureXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureXml", featureXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/feature.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 read of one feature. Example: featureId 7 gives path "v3_0/ws/feature/7.ws" and map
    /// entry "7".
    /// </summary>
    public T getFeatureUsingfeatureId3_0(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/feature/" + featureId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 update with POST to the per-id path, with both the id and featureXml also sent in the
    /// map.
    /// </summary>
    public T updateFeatureUsingfeatureIdandFeatureXML3_0(EMSToken token, Int32? featureId, String featureXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");

        map.Add("featureXml", featureXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/feature/" + featureId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 delete with DELETE, where the id appears both in the path and as the "featureId" entry.
    /// </summary>
    public T deleteFeature3_0(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/feature/" + featureId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 search with the same ten filters and keys as searchFeature2_9. Only the endpoint prefix
    /// differs.
    /// </summary>
    public T searchFeature3_0(EMSToken token, String refId2, String externalId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String featureName, String namespaceName, Int32? pageIndex, String featureVersion, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureName", featureName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        // pageSize and pageIndex are the only nullable filters, and each becomes "" when it has no
        // value.
        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalId", externalId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("featureVersion", featureVersion);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/searchFeature.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 feature creation with PUT to "v3_1/ws/feature.ws", with the XML carried in the map.
    /// </summary>
    public T createFeatureUsingfeatureXML3_1(EMSToken token, String featureXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureXml", featureXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/feature.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 read. Example: featureId 1001 gives "v3_1/ws/feature/1001.ws".
    /// </summary>
    public T getFeatureUsingfeatureId3_1(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/feature/" + featureId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 update with POST, and its map holds both the "featureId" and "featureXml" entries.
    /// </summary>
    public T updateFeatureUsingfeatureIdandFeatureXML3_1(EMSToken token, Int32? featureId, String featureXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");

        map.Add("featureXml", featureXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/feature/" + featureId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 delete, with the same path and map construction as the v3_1 get.
    /// </summary>
    public T deleteFeature3_1(EMSToken token, Int32? featureId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureId", featureId.HasValue ? featureId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/feature/" + featureId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 search, which sends the same keys as the v2_9 and v3_0 searches.
    /// </summary>
    public T searchFeature3_1(EMSToken token, String refId2, String externalId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String featureName, String namespaceName, Int32? pageIndex, String featureVersion, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureName", featureName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalId", externalId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("featureVersion", featureVersion);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/searchFeature.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Unversioned .xml operation that has no out status. The parameterless processRequest returns
    /// the response, and that response object is what goes to the error check. featureIds is a
    /// single string passed through as given, and nothing here splits or validates it.
    /// </summary>
    public T associateFeaturesWithProduct(EMSToken token, String featureIds, Int32? productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureIds", featureIds);

        // A null productId is sent as "", not left out.
        map.Add("productId", productId.HasValue ? productId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("associateFeaturesWithProduct.xml", map, token,
            "POST", useSSL);
        // Here processRequest returns the T directly, so EMSUtil.CheckForError receives the
        // response object instead of a status string.
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Same shape as associateFeaturesWithProduct, with POST to a different endpoint. featureIds
    /// goes out unchanged.
    /// </summary>
    public T disAssociateFeaturesFromProduct(EMSToken token, String featureIds, Int32? productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("featureIds", featureIds);

        map.Add("productId", productId.HasValue ? productId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("disAssociateFeaturesFromProduct.xml", map, token,
            "POST", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Creates a product from eight string fields, all sent as map entries with POST. None is
    /// nullable-numeric, so no empty-string conversion happens, and null arguments become null map
    /// values.
    /// </summary>
    public T createProduct(EMSToken token, String productName, String productVersion, String productDescription, String namespaceName, String featureIds, String refId1, String refId2, String externalPrdId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("refId2", refId2);

        map.Add("namespaceName", namespaceName);

        map.Add("externalPrdId", externalPrdId);

        map.Add("refId1", refId1);

        map.Add("productDescription", productDescription);

        map.Add("productVersion", productVersion);

        map.Add("featureIds", featureIds);

        map.Add("productName", productName);



        HTTPSession<T> session = new HTTPSession<T>("createProduct.xml", map, token,
            "POST", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Looks up a product by name and version with GET, and both values are sent only as map
    /// entries.
    /// </summary>
    public T getProductByNameAndVer(EMSToken token, String productVersion, String productName)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productVersion", productVersion);

        map.Add("productName", productName);



        HTTPSession<T> session = new HTTPSession<T>("getProductByNameAndVer.xml", map, token,
            "GET", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Fetches a product by id, with the id sent only as a map entry. This differs from the
    /// versioned getters, which put the id in the path.
    /// </summary>
    public T getProductById(EMSToken token, Int32? productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productId", productId.HasValue ? productId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("getProductById.xml", map, token,
            "GET", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Product search with nine filters, sent to searchProducts.xml. The null paging values become
    /// "".
    /// </summary>
    public T searchProducts(EMSToken token, String namespaceName, String refId2, String refId1, String sortOrder, Int32? pageSize, String sortCol, String productVersion, String productName, Int32? pageIndex)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("namespaceName", namespaceName);

        map.Add("refId2", refId2);

        map.Add("refId1", refId1);

        map.Add("sortOrder", sortOrder);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("sortCol", sortCol);

        map.Add("productVersion", productVersion);

        map.Add("productName", productName);

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("searchProducts.xml", map, token,
            "GET", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Overload that adds externalPrdId and uses the same endpoint. C# chooses between the two by
    /// argument count, so a call with eleven arguments after the token reaches this one.
    /// </summary>
    public T searchProducts(EMSToken token, String namespaceName, String refId2, String refId1, String sortOrder, Int32? pageSize, String sortCol, String productVersion, String productName, Int32? pageIndex, String externalPrdId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("refId2", refId2);

        map.Add("namespaceName", namespaceName);

        map.Add("externalPrdId", externalPrdId);

        map.Add("refId1", refId1);

        map.Add("sortOrder", sortOrder);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("sortCol", sortCol);

        map.Add("productVersion", productVersion);

        map.Add("productName", productName);

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("searchProducts.xml", map, token,
            "GET", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// POST with only productId in the map. Null is sent as "".
    /// </summary>
    public T changeProductLifeCycleStage(EMSToken token, Int32? productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productId", productId.HasValue ? productId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("changeProductLifeCycleStage.xml", map, token,
            "POST", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// Sets refId1, refId2 and externalId on a catalog entity chosen by entityType and entityId.
    /// entityType is passed through unchanged.
    /// </summary>
    public T updateCatalogRefIds(EMSToken token, String refId2, String refId1, Int32? entityId, String entityType, String externalId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("refId2", refId2);

        map.Add("refId1", refId1);

        // Example: entityId 12 is sent as "12", and null is sent as "".
        map.Add("entityId", entityId.HasValue ? entityId.ToString() : "");

        map.Add("entityType", entityType);

        map.Add("externalId", externalId);



        HTTPSession<T> session = new HTTPSession<T>("updateCatalogRefIds.xml", map, token,
            "POST", useSSL);
        T response = session.processRequest();
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// v2_7 product creation with PUT. The map stays empty, and productXml is handed to the string
    /// overload of processRequest rather than added as a parameter.
    /// </summary>
    public T createProductUsingXML(EMSToken token, String productXml)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v2_7/ws/product.ws", map, token,
            "PUT", useSSL);
        // This processRequest overload takes the XML text as its argument and returns the
        // response, which is then checked.
        T response = session.processRequest(productXml);
        EMSUtil.CheckForError(response);
        return response;

    }


    /// <summary>
    /// v2_7 read in which productId is a string inserted into the path as given. Example: "15"
    /// gives "v2_7/ws/product/15.ws", and null gives "v2_7/ws/product/.ws".
    /// </summary>
    public T getProduct(EMSToken token, String productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v2_7/ws/product/" + productId + ".ws", map, token,
            "GET", useSSL);
        // The response is returned without going through EMSUtil.CheckForError, unlike
        // createProductUsingXML.
        T response = session.processRequest();

        return response;

    }


    /// <summary>
    /// v2_7 update with POST that sends the XML through processRequest and the id in the path. As
    /// with getProduct, no error check runs before the return.
    /// </summary>
    public T updateProductUsingXML(EMSToken token, String productXml, String productId)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v2_7/ws/product/" + productId + ".ws", map, token,
            "POST", useSSL);
        T response = session.processRequest(productXml);

        return response;

    }


    /// <summary>
    /// v2_9 creation. Unlike the v2_7 form, the XML goes into the map as "productXml", and the
    /// status is returned through out.
    /// </summary>
    public T createProductUsingXML2_9(EMSToken token, String productXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/product.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v2_9 read, where the string productId appears only in the path and the map stays empty.
    /// </summary>
    public T getProduct2_9(EMSToken token, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/product/" + productId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v2_9 update, with the id in the path and the XML as the "productXml" map entry.
    /// </summary>
    public T updateProductUsingXML2_9(EMSToken token, String productXml, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/product/" + productId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// productId is Int32? but is used only in the path, so the map is empty. A null id gives
    /// "v2_9/ws/product/.ws".
    /// </summary>
    public T deleteProduct2_9(EMSToken token, Int32? productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/product/" + productId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v2_9 product search. It uses the key "externalPrdId" where the feature searches use
    /// "externalId".
    /// </summary>
    public T searchProduct2_9(EMSToken token, String refId2, String externalPrdId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String productName, String namespaceName, Int32? pageIndex, String productVersion, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productName", productName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalPrdId", externalPrdId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("productVersion", productVersion);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/searchProduct.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 product creation with PUT, with the XML in the map.
    /// </summary>
    public T createProductUsingXML3_0(EMSToken token, String productXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/product.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 read. Example: productId "8" gives "v3_0/ws/product/8.ws".
    /// </summary>
    public T getProduct3_0(EMSToken token, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/product/" + productId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 update with POST, with the id in the path and the XML in the map.
    /// </summary>
    public T updateProductUsingXML3_0(EMSToken token, String productXml, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/product/" + productId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 delete, with the id only in the path.
    /// </summary>
    public T deleteProduct3_0(EMSToken token, Int32? productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/product/" + productId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_0 product search with the same ten filters as searchProduct2_9.
    /// </summary>
    public T searchProduct3_0(EMSToken token, String refId2, String externalPrdId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String productName, String namespaceName, Int32? pageIndex, String productVersion, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productName", productName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalPrdId", externalPrdId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("productVersion", productVersion);



        HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/searchProduct.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 product creation with PUT to "v3_1/ws/product.ws".
    /// </summary>
    public T createProductUsingXML3_1(EMSToken token, String productXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/product.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 read, with the string productId only in the path.
    /// </summary>
    public T getProduct3_1(EMSToken token, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/product/" + productId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 update, with the XML sent as "productXml".
    /// </summary>
    public T updateProductUsingXML3_1(EMSToken token, String productXml, String productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/product/" + productId + ".ws", map, token,
            "POST", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 delete. Null gives an empty path segment.
    /// </summary>
    public T deleteProduct3_1(EMSToken token, Int32? productId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/product/" + productId + ".ws", map, token,
            "DELETE", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// v3_1 search, which adds productFamily as an eleventh filter.
    /// </summary>
    public T searchProduct3_1(EMSToken token, String refId2, String externalPrdId, String refId1, String sortOrder, Int32? pageSize, String sortCol, String productName, String namespaceName, Int32? pageIndex, String productVersion, String productFamily, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productName", productName);

        map.Add("namespaceName", namespaceName);

        map.Add("sortOrder", sortOrder);

        map.Add("sortCol", sortCol);

        map.Add("pageSize", pageSize.HasValue ? pageSize.ToString() : "");

        map.Add("pageIndex", pageIndex.HasValue ? pageIndex.ToString() : "");

        map.Add("externalPrdId", externalPrdId);

        map.Add("refId1", refId1);

        map.Add("refId2", refId2);

        map.Add("productVersion", productVersion);

        // productFamily is sent only by this search, and null passes through as a null value.
        map.Add("productFamily", productFamily);



        HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/searchProduct.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Reads a download by id, with the id both in the path and in the map. Example: downloadId 5
    /// gives "v2_9/ws/download/5.ws".
    /// </summary>
    public T getDownloadById2_9(EMSToken token, Int32? downloadId, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("downloadId", downloadId.HasValue ? downloadId.ToString() : "");



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/" + downloadId + ".ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Searches vendor list items with GET, using the key names "ListTypeValueId" and
    /// "ListTypeValueName" with their capitals as written. A null id is sent as "".
    /// </summary>
    public T searchvendorlistItem2_9(EMSToken token, Int32? ListTypeValueId, String ListTypeValueName, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("ListTypeValueId", ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");

        map.Add("ListTypeValueName", ListTypeValueName);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/vendorList/listItem.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Same as the vendor search, but for the downloadList path segment.
    /// </summary>
    public T searchdownloadlistItem2_9(EMSToken token, Int32? ListTypeValueId, String ListTypeValueName, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("ListTypeValueId", ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");

        map.Add("ListTypeValueName", ListTypeValueName);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/downloadList/listItem.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Same as the vendor search, but for the licenseList path segment.
    /// </summary>
    public T searchlicenselistItem2_9(EMSToken token, Int32? ListTypeValueId, String ListTypeValueName, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("ListTypeValueId", ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");

        map.Add("ListTypeValueName", ListTypeValueName);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/licenseList/listItem.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Same as the vendor search, but for the productList path segment.
    /// </summary>
    public T searchproductlistItem2_9(EMSToken token, Int32? ListTypeValueId, String ListTypeValueName, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("ListTypeValueId", ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");

        map.Add("ListTypeValueName", ListTypeValueName);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/productList/listItem.ws", map, token,
            "GET", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// Adds a vendor list item with PUT to the same path that searchvendorlistItem2_9 reads with
    /// GET, so only the verb separates the two operations.
    /// </summary>
    public T addListTypeNameinvendorlist2_9(EMSToken token, String vendorXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("vendorXml", vendorXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/vendorList/listItem.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// PUT to the downloadList listItem path, with the XML in the map as "downloadXml".
    /// </summary>
    public T addListTypeNameindownloadlist2_9(EMSToken token, String downloadXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("downloadXml", downloadXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/downloadList/listItem.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }


    /// <summary>
    /// PUT to the productList listItem path, with the XML sent under the "productXml" key.
    /// </summary>
    public T addListTypeNameinproductlist2_9(EMSToken token, String productXml, out String status)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();


        map.Add("productXml", productXml);



        HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/productList/listItem.ws", map, token,
            "PUT", useSSL);
        T response = default(T);
        status = session.processRequest(out response);
        EMSUtil.CheckForError(status);
        return response;

    }
}
