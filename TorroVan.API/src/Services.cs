/*
 * Declares the client contracts for a set of remote services and a factory that hands them out.
 * Every service interface derives from IService. Service methods take and return wrapper types
 * such as MCode, MString, MBool, MInteger and MDate, or message types, never plain CLR primitives.
 * A method that acts on one existing record takes that record's code as a leading tmpthisinstance
 * argument. Each method returning BinaryData has a ToFile twin that takes the same arguments plus
 * a destinationFile_ path and returns nothing.
 */
using System;
using TorroVan.Types;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan {
  namespace Services {
    /// <summary>
    /// Session-level operations. Five login variants each take an MLogin, but only LoginWithToken
    /// returns one. Logout takes no argument, so the caller never names the session it ends.
    /// </summary>
    public interface IServerService : IService
    {
      void LoginWithFullCredentials(MLogin login_);
      void LoginFromTrustee(MLogin login_);
      void LoginWithTicket(MLogin ticket_);
      /// <summary>
      /// The only login call with a result. Callers that need the MLogin coming back from a token
      /// login must keep this return value, since none of the other login methods hands anything
      /// back.
      /// </summary>
      MLogin LoginWithToken(MLogin token_);
      void LoginAsDatabasesAdministrator(MLogin login_);
      void Logout();
      void ResetAndSendPassword(MPasswordReset reset_);
      System.Collections.Generic.IList<MSessionInfo> GetSessions();
      /// <summary>
      /// Returns the ticket as an MString, while LoginWithTicket expects an MLogin. The interface
      /// does not say how the string is carried into that MLogin.
      /// </summary>
      MString CreateTicket(MTicketCreateData createDate_);
      /// <summary>
      /// Takes MServerLoginData rather than MLogin, so the object passed to
      /// LoginWithFullCredentials cannot be reused here as is.
      /// </summary>
      void TestLoginWithFullCredentials(MServerLoginData data_);
      MServerInformation GetServerInformation();
      MDate GetServerTime();
      /// <summary>
      /// Answers with an MBool wrapper rather than a bool, and takes the user as an MCode.
      /// </summary>
      MBool IsUserAccountLocked(MCode user_);
      
    }
    /// <summary>
    /// Entry point through which callers obtain every service interface in this namespace.
    /// </summary>
    public interface IServiceFactory {
      //
      // Summary:
      //     Tell if the factory is connected.
      bool IsConnected { get; }
      
      //
      // Summary:
      //     Access to the connection to the Arke service.
      Connection Connection { get; }
      
      //
      // Summary:
      //     Information about the current session.
      SessionInformation Session { get; }
      /// <summary>
      /// Generic over S with the constraint S : IService, so only service interfaces can be
      /// requested, for example GetService&lt;ITaskService&gt;().
      /// </summary>
      S GetService<S>() where S: IService;
      /// <summary>
      /// Same constraint as GetService, but this is the cached retrieval path.
      /// </summary>
      S GetCacheService<S>() where S: IService;
      /// <summary>
      /// Returns an S even though it clears a cache, so one call both clears the cache for S and
      /// yields an instance of S.
      /// </summary>
      S ClearCacheService<S>() where S: IService;
      /// <summary>
      /// Takes no type argument and returns nothing, unlike the per-type
      /// ClearCacheService&lt;S&gt;.
      /// </summary>
      void ClearAllCacheService();
      void Disconnect();
    }
    /// <summary>
    /// Operations on spaces. Unlike most Create methods in this file, Create here returns nothing,
    /// so the new space's code is not handed back.
    /// </summary>
    public interface ISpaceService : IService
    {
      void Create(MChunkCreateData chunkData_);
      System.Collections.Generic.IList<MChunkInfo> Search(MChunkSearchCriteria criteria_);
      MChunkInfo Load(MCode space_);
      void Update(MCode tmpthisinstance, MChunkData chunkData_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      /// <summary>
      /// Three report forms share the tmpthisinstance and advanced_ arguments. This one returns
      /// BinaryData, its ToFile twin writes to destinationFile_, and GenerateCheckReport returns
      /// only an MCode.
      /// </summary>
      BinaryData GenerateCheckReportDirectly(MCode tmpthisinstance, MBool advanced_);
      void GenerateCheckReportDirectlyToFile(MCode tmpthisinstance, MBool advanced_, MString destinationFile_);
      MCode GenerateCheckReport(MCode tmpthisinstance, MBool advanced_);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Works on a four-level hierarchy of batch, unit, document and page. Instance calls take the
    /// batch code as tmpthisinstance, then each level's code down to the target. DeletePage, for
    /// instance, needs batch, unit, document and page codes.
    /// </summary>
    public interface IStandardImportBatchService : IService
    {
      /// <summary>
      /// Returns the batch code that every later tmpthisinstance argument in this interface
      /// expects.
      /// </summary>
      MCode StartCreateBatch(MSIBatchCreateData batch_);
      MInteger CountBatch(MSIBatchSearchCriteria criteria_);
      System.Collections.Generic.IList<MSIBatchShortInfo> SearchBatchShortInfo(MSIBatchSearchCriteria criteria_);
      MSIBatchShortInfo LoadBatchShortInfo(MCode batch_);
      MSIBatchInfo LoadBatchInfo(MCode batch_);
      /// <summary>
      /// This download and the DownloadPageAs methods take only the document_ or page_ code.
      /// DownloadDocument and DownloadPage further down instead take the full batch, unit and
      /// document chain.
      /// </summary>
      BinaryData DownloadDocumentDirectly(MCode document_);
      void DownloadDocumentDirectlyToFile(MCode document_, MString destinationFile_);
      /// <summary>
      /// Takes an MString name_ in addition to the document code, alongside the plain download of
      /// the same document.
      /// </summary>
      BinaryData DownloadDocumentResult(MCode document_, MString name_);
      void DownloadDocumentResultToFile(MCode document_, MString name_, MString destinationFile_);
      BinaryData DownloadPageAsBitonalTiff(MCode page_);
      void DownloadPageAsBitonalTiffToFile(MCode page_, MString destinationFile_);
      BinaryData DownloadPageAsPdf(MCode page_);
      void DownloadPageAsPdfToFile(MCode page_, MString destinationFile_);
      BinaryData DownloadPageAsJpeg(MCode page_);
      void DownloadPageAsJpegToFile(MCode page_, MString destinationFile_);
      void UpdateBatch(MCode tmpthisinstance, MSIBatchUpdateData data_);
      /// <summary>
      /// Commit, Rollback, Retry, Cancel and Delete each take only the batch code and return
      /// nothing.
      /// </summary>
      void CommitBatch(MCode tmpthisinstance);
      void RollbackBatch(MCode tmpthisinstance);
      void RetryBatch(MCode tmpthisinstance);
      void CancelBatch(MCode tmpthisinstance);
      void DeleteBatch(MCode tmpthisinstance);
      /// <summary>
      /// Returns the new unit's code. A batch is built top-down by feeding each returned code into
      /// the next call: StartCreateBatch gives the batch, AddUnit the unit, AddDocument the
      /// document and AddPage the page.
      /// </summary>
      MCode AddUnit(MCode tmpthisinstance, MSIUnitCreateData unit_);
      MSIUnitShortInfo LoadUnitShortInfo(MCode tmpthisinstance, MCode unit_);
      MSIUnitInfo LoadUnitInfo(MCode tmpthisinstance, MCode unit_);
      void UpdateUnit(MCode tmpthisinstance, MCode unit_, MSIUnitUpdateData data_);
      void DeleteUnit(MCode tmpthisinstance, MCode unit_);
      MCode AddDocument(MCode tmpthisinstance, MCode unit_, MSIDocumentCreateData document_);
      MSIDocumentShortInfo LoadDocumentShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_);
      MSIDocumentInfo LoadDocumentInfo(MCode tmpthisinstance, MCode unit_, MCode document_);
      /// <summary>
      /// Sends content held in memory as BinaryData. UploadDocumentFromFile takes an MString path
      /// instead, and pages follow the same split.
      /// </summary>
      void UploadDocument(MCode tmpthisinstance, MCode unit_, MCode document_, BinaryData uploadedFile_);
      void UploadDocumentFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString fileToUpload_);
      BinaryData DownloadDocument(MCode tmpthisinstance, MCode unit_, MCode document_);
      void DownloadDocumentToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString destinationFile_);
      void UpdateDocument(MCode tmpthisinstance, MCode unit_, MCode document_, MSIDocumentUpdateData data_);
      void DeleteDocument(MCode tmpthisinstance, MCode unit_, MCode document_);
      MCode AddPage(MCode tmpthisinstance, MCode unit_, MCode document_, MSIPageCreateData page_);
      MSIPageShortInfo LoadPageShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_);
      MSIPageInfo LoadPageInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_);
      void UploadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, BinaryData uploadedFile_);
      void UploadPageFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString fileToUpload_);
      BinaryData DownloadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_);
      void DownloadPageToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString destinationFile_);
      void UpdatePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MSIPageUpdateData data_);
      void DeletePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_);
      
    }
    /// <summary>
    /// Each Compute method returns an MCode rather than report content. The monthly, yearly and two
    /// average variants share MDCObjectUsageReport, while ComputeDCObjectCreationReport takes
    /// MDCObjectProgressionUsageReport.
    /// </summary>
    public interface IStatsService : IService
    {
      MCode ComputeAuthoryListUsageReport(MAuthorityListUsageReport reportDescription_);
      MCode ComputeThesaurusConceptUsageReport(MThesaurusConceptUsageReport reportDescription_);
      MCode ComputeDCObjectCreationReport(MDCObjectProgressionUsageReport reportDescription_);
      MCode ComputeDCObjectMonthlyCreationReport(MDCObjectUsageReport reportDescription_);
      MCode ComputeDCObjectYearlyCreationReport(MDCObjectUsageReport reportDescription_);
      MCode ComputeDCObjectAverageDailyCreationReport(MDCObjectUsageReport reportDescription_);
      MCode ComputeDCObjectAverageMonthlyCreationReport(MDCObjectUsageReport reportDescription_);
      MCode ComputeTaskReport(MTaskReport reportDescription_);
      
    }
    /// <summary>
    /// Count, SearchCode and SearchInfo share one criteria type and differ only in what they
    /// return. Load, Update and Delete of the configuration all work per engine through
    /// tmpthisinstance.
    /// </summary>
    public interface IStorageEnginesService : IService
    {
      MInteger Count(MStorageEngineSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchCode(MStorageEngineSearchCriteria criteria_);
      System.Collections.Generic.IList<MStorageEngineInfo> SearchInfo(MStorageEngineSearchCriteria criteria_);
      MStorageEngineInfo Load(MCode storageengines_);
      /// <summary>
      /// A third state change on one engine, alongside Desactivate and Reactivate.
      /// </summary>
      void ActivateReadOnly(MCode tmpthisinstance);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      MEngineConfiguration LoadConfiguration(MCode tmpthisinstance);
      void UpdateConfiguration(MCode tmpthisinstance, MEngineConfiguration configuration_);
      void DeleteConfiguration(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// TriggerReport returns nothing, so LoadStatus is the only read call this interface declares.
    /// </summary>
    public interface ITMSReportingService : IService
    {
      MTMSReportingServiceInfo LoadStatus();
      void TriggerReport(MTMSReportingRequest params_);
      
    }
    /// <summary>
    /// Create returns the new comment's code, which Load, Update and Delete then take.
    /// </summary>
    public interface ITaskCommentService : IService
    {
      MCode Create(MTaskCommentData comment_);
      MInteger Count(MTaskCommentSearchCriteria criteria_);
      System.Collections.Generic.IList<MTaskCommentInfo> Search(MTaskCommentSearchCriteria criteria_);
      MTaskCommentInfo Load(MCode taskcomment_);
      void Update(MCode tmpthisinstance, MTaskCommentData data_);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Task lifecycle. Every transition takes the task code as tmpthisinstance plus a data message
    /// whose type depends on the move.
    /// </summary>
    public interface ITaskService : IService
    {
      MCode Create(MTaskCreateData definition_);
      /// <summary>
      /// Returns MLong, while every other Count method in this file returns MInteger.
      /// </summary>
      MLong CountTasksOfTypeWithOpportunityDate(MCode tasktype_);
      MInteger Count(MTaskSearchCriteria criteria_);
      System.Collections.Generic.IList<MTaskInfo> Search(MTaskSearchCriteria criteria_);
      System.Collections.Generic.IList<MTaskFullInfo> SearchFullInfo(MTaskSearchCriteria criteria_);
      MTaskInfo Load(MCode task_);
      /// <summary>
      /// Takes no task code and returns nothing, so the caller does not choose which tasks it
      /// touches.
      /// </summary>
      void ActivateInopportuneTasks();
      /// <summary>
      /// Takes MSearchPaging rather than search criteria. The user is not passed, only implied as
      /// the current one.
      /// </summary>
      System.Collections.Generic.IList<MCode> SearchTypesOfTaskToDoForCurrentUser(MSearchPaging paging_);
      System.Collections.Generic.IList<MCode> SearchTypesOfTaskToMonitorForCurrentUser(MSearchPaging paging_);
      System.Collections.Generic.IList<MTaskSummaryInfo> ComputeTasksSummary(MTaskSummaryCriteria criteria_);
      /// <summary>
      /// Both basket lookups take a task code and return a basket code without changing the task.
      /// </summary>
      MCode GetTransferBasketForReject(MCode tmpthisinstance);
      MCode GetTransferBasketForFinish(MCode tmpthisinstance);
      void MarkNotify(MCode tmpthisinstance, MTaskNotificationData notificationData_);
      void Accept(MCode tmpthisinstance, MTaskData data_);
      void Progress(MCode tmpthisinstance, MTaskData data_);
      void Reassign(MCode tmpthisinstance, MTaskReassignData reassignData_);
      void Unassign(MCode tmpthisinstance, MTaskData data_);
      /// <summary>
      /// Reject, Finish and Transfer take MTaskMoveData. Accept, Progress, Unassign, Archive and
      /// Cancel take MTaskData. Reassign, Split and Diffuse each have their own data type.
      /// </summary>
      void Reject(MCode tmpthisinstance, MTaskMoveData data_);
      /// <summary>
      /// Split and Diffuse are the only transitions that return anything, a list of codes.
      /// </summary>
      System.Collections.Generic.IList<MCode> Split(MCode tmpthisinstance, MTaskSplitData splitData_);
      System.Collections.Generic.IList<MCode> Diffuse(MCode tmpthisinstance, MTaskDiffusionData diffusionData_);
      void Finish(MCode tmpthisinstance, MTaskMoveData data_);
      void Archive(MCode tmpthisinstance, MTaskData data_);
      void Cancel(MCode tmpthisinstance, MTaskData data_);
      void Transfer(MCode tmpthisinstance, MTaskMoveData data_);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Create returns a code, and Update, Desactivate, Reactivate and Delete take it as
    /// tmpthisinstance.
    /// </summary>
    public interface ITaskTypeService : IService
    {
      MCode Create(MTaskTypeCreateData definition_);
      MInteger Count(MTaskTypeSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchCode(MTaskTypeSearchCriteria criteria_);
      System.Collections.Generic.IList<MTaskTypeInfo> SearchInfo(MTaskTypeSearchCriteria criteria_);
      MTaskTypeInfo Load(MCode tasktype_);
      void Update(MCode tmpthisinstance, MTaskTypeData data_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// GetDefaultLogo takes no code, while GetDatabaseLogo takes a database_ code. Each has a
    /// ToFile twin.
    /// </summary>
    public interface IThemeService : IService
    {
      MDatabaseThemeConfiguration LoadThemeConfiguration();
      void SaveThemeConfiguration(MDatabaseThemeConfiguration themeConfiguration_);
      BinaryData GetDefaultLogo();
      void GetDefaultLogoToFile(MString destinationFile_);
      BinaryData GetDatabaseLogo(MCode database_);
      void GetDatabaseLogoToFile(MCode database_, MString destinationFile_);
      System.Collections.Generic.IList<MString> ListAvailableThemes();
      System.Collections.Generic.IList<MString> ListAvailableIconSets();
      
    }
    /// <summary>
    /// Offers two search projections over one criteria type: SearchShortInfo and the fuller Search.
    /// </summary>
    public interface IThesaurusService : IService
    {
      MCode Create(MThesaurusCreateData thesaurus_);
      MInteger Count(MThesaurusSearchCriteria criteria_);
      System.Collections.Generic.IList<MThesaurusShortInfo> SearchShortInfo(MThesaurusSearchCriteria criteria_);
      System.Collections.Generic.IList<MThesaurusInfo> Search(MThesaurusSearchCriteria criteria_);
      MThesaurusInfo Load(MCode thesaurus_);
      void Update(MCode tmpthisinstance, MThesaurusData data_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Count and Search take the same criteria type. Update takes the same instance code that Load
    /// uses as thumbnailsettings_.
    /// </summary>
    public interface IThumbnailSettingsService : IService
    {
      MCode Create(MThumbnailSettingsCreateData thumbnail_);
      MInteger Count(MThumbnailSettingsSearchCriteria searchCriteria_);
      System.Collections.Generic.IList<MThumbnailSettingsInfo> Search(MThumbnailSettingsSearchCriteria searchCriteria_);
      MThumbnailSettingsInfo Load(MCode thumbnailsettings_);
      void Update(MCode tmpthisinstance, MThumbnailSettingsData thumbnail_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Three search projections share one criteria type: codes, short info and full info.
    /// </summary>
    public interface IUserGroupService : IService
    {
      MCode Create(MUserGroupCreateData definition_);
      MInteger Count(MUserGroupSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchCode(MUserGroupSearchCriteria criteria_);
      System.Collections.Generic.IList<MUserGroupShortInfo> SearchShortInfo(MUserGroupSearchCriteria criteria_);
      System.Collections.Generic.IList<MUserGroupInfo> SearchInfo(MUserGroupSearchCriteria criteria_);
      MUserGroupInfo Load(MCode usergroup_);
      void Update(MCode tmpthisinstance, MUserGroupUpdateData data_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// Load takes tmpthisinstance directly, and Update takes the Info type that Load returns rather
    /// than a separate data type.
    /// </summary>
    public interface IUserPersonalizationService : IService
    {
      MCode Create(MUserPersonalizationKeyCreateData personalizationKey_);
      System.Collections.Generic.IList<MUserPersonalizationKeyInfo> Search(MUserPersonalizationKeySearchCriteria criteria_);
      MUserPersonalizationKeyInfo Load(MCode tmpthisinstance);
      void Update(MCode tmpthisinstance, MUserPersonalizationKeyInfo data_);
      void Delete(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// User accounts, plus the current user's profile, photo, password and signing certificates.
    /// </summary>
    public interface IUserService : IService
    {
      /// <summary>
      /// Returns the same type it receives, so its result can be passed straight to Create.
      /// </summary>
      MUserCreateData PrepareCreate(MUserCreateData definition_);
      MCode Create(MUserCreateData user_);
      MInteger Count(MUserSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchCode(MUserSearchCriteria criteria_);
      System.Collections.Generic.IList<MUserShortInfo> SearchShortInfo(MUserSearchCriteria criteria_);
      System.Collections.Generic.IList<MUserInfo> SearchInfo(MUserSearchCriteria criteria_);
      MBool Test(MCode user_);
      MUserInfo Load(MCode user_);
      /// <summary>
      /// Takes no code, so the user is the current one rather than one chosen by the caller.
      /// </summary>
      MUserInfo LoadCurrentUser();
      MUsersConfiguration LoadConfiguration();
      void SaveConfiguration(MUsersConfiguration usersConfiguration_);
      MIndexModelInfo UpdateIndexModelBasedOnContext(MUserContextUpdateIndexModelData data_);
      MCode CallSearchOnlabelScript();
      void Update(MCode tmpthisinstance, MUserUpdateData data_);
      void UpdateIndexCard(MCode tmpthisinstance, MIndexCard card_);
      void UpdateLicenseType(MCode tmpthisinstance, MString licenseType_);
      void UpdatePhoto(MCode tmpthisinstance, MUserPhotoInfo photo_);
      void ChangePassword(MCode tmpthisinstance, MPasswordChange passwordChange_);
      void InvalidLicense(MCode tmpthisinstance);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void Delete(MCode tmpthisinstance);
      void Unlock(MCode tmpthisinstance);
      /// <summary>
      /// Returns certificate info, whose code Download and Remove then take as certificateCode_.
      /// </summary>
      MUserSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MUserSigningCertificateCreateData certificate_);
      BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_);
      void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_);
      void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_);
      BinaryData LoadPhoto(MCode tmpthisinstance);
      void LoadPhotoToFile(MCode tmpthisinstance, MString destinationFile_);
      
    }
    /// <summary>
    /// Single call taking a task code and an object code, returning an event log detail.
    /// </summary>
    public interface IWFNTCreateObjectService : IService
    {
      MWFEventLogDetailCreateObject Report(MCode taskId_, MCode objectId_);
      
    }
    /// <summary>
    /// Single call taking a task code and upload data, returning an upload event log detail.
    /// </summary>
    public interface IWFNTUploadService : IService
    {
      MWFEventLogDetailUpload Upload(MCode taskId_, MWFTaskUploadData data_);
      
    }
    /// <summary>
    /// Both calls take a task code and answer with an MBool.
    /// </summary>
    public interface IWFNTVerifyService : IService
    {
      MBool TryToCompleteTask(MCode taskId_);
      MBool CreateVerifyTask(MCode task_);
      
    }
    public interface IWFNTVoteService : IService
    {
      /// <summary>
      /// Takes the answer and the anonymity choice as separate MBool values alongside the vote
      /// data.
      /// </summary>
      MBool Vote(MCode taskId_, MWFTaskVote data_, MBool answer_, MBool isanonymous_);
      
    }
    /// <summary>
    /// LoadConfiguration and SaveConfiguration exchange the same MDatabaseWebDAVOptions type.
    /// </summary>
    public interface IWebDAVService : IService
    {
      MDatabaseWebDAVOptions LoadConfiguration();
      void SaveConfiguration(MDatabaseWebDAVOptions webdavConfiguration_);
      MBool ValidateWebDAVCompatibility();
      
    }
    /// <summary>
    /// Read-only: it declares Count, Search and Load, with no create, update or delete.
    /// </summary>
    public interface IWorkflowEventLogService : IService
    {
      MInteger Count(MWFEventLogSearchCriteria criteria_);
      System.Collections.Generic.IList<MWFEventLogInfo> Search(MWFEventLogSearchCriteria criteria_);
      MWFEventLogInfo Load(MCode wfEventLog_);
      
    }
    /// <summary>
    /// StartExecution takes a workflow code and returns the execution code that the instance calls
    /// take.
    /// </summary>
    public interface IWorkflowExecutionService : IService
    {
      MCode StartExecution(MCode workflow_);
      MInteger CountExecutions(MWFExecutionSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchExecutionId(MWFExecutionSearchCriteria criteria_);
      System.Collections.Generic.IList<MWFExecutionShortInfo> SearchExecutionShortInfo(MWFExecutionSearchCriteria criteria_);
      System.Collections.Generic.IList<MWFExecution> SearchExecutionInfo(MWFExecutionSearchCriteria criteria_);
      MCode StartExecutionForObject(MWFStartExecutionData data_);
      System.Collections.Generic.IList<MCode> SearchWorkflowStartedByCurrentUser(MWFSearchBaseData data_);
      MWFExecutionShortInfo LoadExecutionShortInfo(MCode workflowexecution_);
      MWFExecution LoadExecution(MCode workflowexecution_);
      /// <summary>
      /// Takes the active task's id rather than an execution code.
      /// </summary>
      MBool RetryNode(MCode activeTaskId_);
      void UpdateForm(MCode tmpthisinstance, MWFForm data_);
      void CancelExecution(MCode tmpthisinstance);
      void DetachObjectFromExecution(MCode tmpthisinstance);
      void DeleteExecution(MCode tmpthisinstance);
      /// <summary>
      /// Takes the same single execution code as DeleteExecution, with no other arguments.
      /// </summary>
      void ForceDeleteExecution(MCode tmpthisinstance);
      
    }
    /// <summary>
    /// CreateGraph returns nothing. LoadGraph and LoadGraphFromId both take an MCode, as do the two
    /// ShortInfo loaders, so the method chosen decides how that code is read.
    /// </summary>
    public interface IWorkflowService : IService
    {
      void CreateGraph(MWFGraphCreateData graph_);
      MInteger CountGraphs(MWFGraphSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchGraphIds(MWFGraphSearchCriteria criteria_);
      System.Collections.Generic.IList<MCode> SearchGraphCodes(MWFGraphSearchCriteria criteria_);
      System.Collections.Generic.IList<MWFGraphShortInfo> SearchGraphShortInfo(MWFGraphSearchCriteria criteria_);
      System.Collections.Generic.IList<MWFGraphInfo> SearchGraph(MWFGraphSearchCriteria criteria_);
      MInteger CountWorkflowsToSupervise(MWFSearchBaseData data_);
      System.Collections.Generic.IList<MCode> SearchWorkflowsToSupervise(MWFSearchBaseData data_);
      System.Collections.Generic.IList<MCode> SearchNodesToSupervise(MWFSearchData data_);
      MWFGraphInfo LoadGraph(MCode workflow_);
      MWFGraphShortInfo LoadGraphShortInfo(MCode workflow_);
      MWFGraphInfo LoadGraphFromId(MCode workflow_);
      MWFGraphShortInfo LoadGraphShortInfoFromId(MCode workflow_);
      MWFNode LoadNodeFromId(MCode node_);
      void UpdateGraph(MCode tmpthisinstance, MWFGraphData data_);
      void Desactivate(MCode tmpthisinstance);
      void Reactivate(MCode tmpthisinstance);
      void DeleteGraph(MCode tmpthisinstance);
      
    }
  }
}
