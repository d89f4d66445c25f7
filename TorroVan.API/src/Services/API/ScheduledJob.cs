/*
 * Wraps the server's scheduled-job REST endpoints as static calls that each forward to one
 * SendGet, SendPost or SendDelete on the caller's Connection. Every route sits under
 * /database/code({database})/scheduledjob. A name array lists the {…} placeholders to fill, and
 * the matching message array supplies their values in the same order; no name array here includes
 * {database}. Collection routes send a format query value that picks either a count or an info
 * list from the same URL. DownloadRunLogToFile is the one method with local logic: it reuses
 * DownloadRunLog and writes the bytes to disk.
 */
namespace TorroVan.Services.API {

///
public class ScheduledJob {
  /// <summary>
  /// The private constructor prevents instances, so the class serves only as a holder of static
  /// calls.
  /// </summary>
  private ScheduledJob () {}
  ///
  public static TorroVan.Messages.MCode Create (TorroVan.Messages.MScheduledJobCreateData job_, TorroVan.LowLevel.Connection connection_) {
    // This posts the create data as the body, with no placeholder names supplied, and reads the
    // server's reply as an MCode.
    return connection_.SendPost<TorroVan.Messages.MCode>(
      "/database/code({database})/scheduledjob",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, job_);
  }

  ///
  public static TorroVan.Messages.MInteger Count (TorroVan.Messages.MScheduledJobSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_) {
    // This uses the same URL as Search, but the format value "count" makes the reply a single
    // MInteger; criteria_ travels as the second query parameter, paired by position with
    // "criteria".
    return connection_.SendGet<TorroVan.Messages.MInteger>(
      "/database/code({database})/scheduledjob",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format", "criteria" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "count" ), criteria_ });
  }
  ///
  public static System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobInfo> Search (TorroVan.Messages.MScheduledJobSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_) {
    return connection_.SendGet<System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobInfo>>(
      "/database/code({database})/scheduledjob",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format", "criteria" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "info" ), criteria_ });
  }
  ///
  public static TorroVan.Messages.MScheduledJobInfo Load (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    // The single name "scheduledjob" pairs with scheduledjob_ to fill {scheduledjob}, so both
    // arrays must keep the same length and order.
    return connection_.SendGet<TorroVan.Messages.MScheduledJobInfo>(
      "/database/code({database})/scheduledjob/code({scheduledjob})",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ },
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }

  ///
  public static TorroVan.Messages.MInteger CountRuns (TorroVan.Messages.MScheduledJobRunSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_) {
    // The run route names no job code, so the only query values sent are format and criteria_;
    // "count" here and "info" in SearchRuns select the reply shape.
    return connection_.SendGet<TorroVan.Messages.MInteger>(
      "/database/code({database})/scheduledjob/run",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format", "criteria" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "count" ), criteria_ });
  }
  ///
  public static System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobRunInfo> SearchRuns (TorroVan.Messages.MScheduledJobRunSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_) {
    return connection_.SendGet<System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobRunInfo>>(
      "/database/code({database})/scheduledjob/run",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format", "criteria" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "info" ), criteria_ });
  }
  ///
  public static System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobTypeInfo> SearchJobTypes (TorroVan.LowLevel.Connection connection_) {
    // No criteria are taken; the only query value is format=info, and the reply is read as a list
    // of MScheduledJobTypeInfo.
    return connection_.SendGet<System.Collections.Generic.IList<TorroVan.Messages.MScheduledJobTypeInfo>>(
      "/database/code({database})/scheduledjob/type",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "info" ) });
  }
  ///
  public static TorroVan.Messages.MScheduledJobTypeInfo LoadJobType (TorroVan.Messages.MCode jobtype_, TorroVan.LowLevel.Connection connection_) {
    return connection_.SendGet<TorroVan.Messages.MScheduledJobTypeInfo>(
      "/database/code({database})/scheduledjob/type/code({jobtype})",
      new string[] { "jobtype" },
      new TorroVan.LowLevel.IMessage[] { jobtype_ },
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }

  ///
  public static void Run (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    // This posts a null body, and the result of SendPost<object> is discarded, so the method
    // returns nothing to the caller.
    connection_.SendPost<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/run",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ }, null);
  }
  ///
  public static void CleanAllRuns (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    // The DELETE on run/all addresses its target by path alone; no body or query parameters are
    // sent.
    connection_.SendDelete<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/run/all",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ });
  }
  ///
  public static void CleanRun (TorroVan.Messages.MCode scheduledjob_, TorroVan.Messages.MCode run_, TorroVan.LowLevel.Connection connection_) {
    // The names and values are paired by position, so scheduledjob_ fills {scheduledjob} and run_
    // fills {run}; reordering only one array would address the wrong resource.
    connection_.SendDelete<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/run/code({run})",
      new string[] { "scheduledjob", "run" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_, run_ });
  }
  ///
  public static TorroVan.Types.BinaryData DownloadRunLog (TorroVan.Messages.MCode scheduledjob_, TorroVan.Messages.MCode run_, TorroVan.LowLevel.Connection connection_) {
    // This returns the log as BinaryData, which is disposable, so the caller is responsible for
    // disposing it, as DownloadRunLogToFile does.
    return connection_.SendGet<TorroVan.Types.BinaryData>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/run/code({run})/log",
      new string[] { "scheduledjob", "run" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_, run_ },
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }

  ///
  public static void DownloadRunLogToFile (TorroVan.Messages.MCode scheduledjob_, TorroVan.Messages.MCode run_, TorroVan.Messages.MString destinationFile_, TorroVan.LowLevel.Connection connection_) {
    // The name is checked before any request is made, so a null, empty or whitespace-only path
    // throws ArgumentException and no download happens.
    if (destinationFile_ == null || string.IsNullOrWhiteSpace( destinationFile_.Value )) {
      throw new System.ArgumentException( "Destination file name is null or empty", "destinationFile_" );
    }

    // The using block disposes the downloaded data even if directory creation or the file copy
    // throws.
    using (TorroVan.Types.BinaryData bin = DownloadRunLog( scheduledjob_, run_, connection_ )) {
      // For "logs/a/run.log" this yields "logs/a"; for a bare name like "run.log" it yields an
      // empty string, and the directory step below is skipped.
      string parentDirectory = System.IO.Path.GetDirectoryName( destinationFile_.Value );
      if (!string.IsNullOrEmpty( parentDirectory ) && !System.IO.Directory.Exists( parentDirectory )) {
        // CreateDirectory also creates any missing intermediate folders, so a nested destination
        // needs only this one call.
        System.IO.Directory.CreateDirectory( parentDirectory );
      }

      // The path is used as given, so a relative name resolves against the process's current
      // directory.
      bin.CopyToUnmanagedFile( destinationFile_.Value );
    }
  }

  ///
  public static void Update (TorroVan.Messages.MCode scheduledjob_, TorroVan.Messages.MScheduledJobUpdateData job_, TorroVan.LowLevel.Connection connection_) {
    // Update posts to the same item URL that Load reads with GET; only the HTTP verb tells them
    // apart.
    connection_.SendPost<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ }, job_);
  }
  ///
  public static void Desactivate (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    // Desactivate and Reactivate differ only in their last path segment, and both post a null
    // body.
    connection_.SendPost<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/desactivate",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ }, null);
  }
  ///
  public static void Reactivate (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})/reactivate",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ }, null);
  }
  ///
  public static void Delete (TorroVan.Messages.MCode scheduledjob_, TorroVan.LowLevel.Connection connection_) {
    // Delete shares the item URL with Load and Update, and uses DELETE with no body.
    connection_.SendDelete<object>(
      "/database/code({database})/scheduledjob/code({scheduledjob})",
      new string[] { "scheduledjob" },
      new TorroVan.LowLevel.IMessage[] { scheduledjob_ });
  }

}

}
