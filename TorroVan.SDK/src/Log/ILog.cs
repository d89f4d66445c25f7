using System;

namespace TorroVan.SDK.Log
{
	/// <summary>
	/// Define la estructura para el manejador de log del SDK.
	/// </summary>
	public interface ILog
	{
		//Estado De Los Niveles En Los Que Generará Los Logs.

		/// <summary>
		/// Indica si el nivel debug de la interface se encuentra activo
		/// </summary>
		bool IsDebugAvailable {get;}

		/// <summary>
		/// Indica si el nivel info de la interface se encuentra activo
		/// </summary>
		bool IsInfoAvailable {get;}

		/// <summary>
		/// Indica si el nivel warn de la interface se encuentra activo
		/// </summary>
		bool IsWarningAvailable {get;}

		/// <summary>
		/// Indica si el nivel error de la interface se encuentra activo
		/// </summary>
		bool IsErrorAvailable {get;}

		/// <summary>
		/// Indica si el nivel fatal de la interface se encuentra activo
		/// </summary>
		bool IsFatalAvailable {get;}

		/// <summary>
		/// Indica si el nivel trace de la interface se encuentra activo
		/// </summary>
		bool IsTraceAvailable {get;}
		
		/// <summary>
		/// Imprime la excepción y la almacena en el nivel configurado.
		/// </summary>
		/// <param name="MsgException">Excepción a imprimir</param>
		void Register(Exception MsgException);

		/// <summary>
		/// Imprime la excepción y la almacena en el nivel indicado.
		/// </summary>
        /// <param name="MsgException">Excepción a imprimir</param>
		/// <param name="LogMsgType">Nivel que se desea tenga el mensaje en el registro de log.</param>
		void Register(Exception MsgException, LogMessageType LogMsgType);

        /// <summary>
        /// Imprime el contenido recibido y la almacena en el nivel indicado.
        /// </summary>
        /// <param name="Msg">Parámetro libre que se registrará en el log.</param>
        /// <param name="LogMsgType">Nivel que se desea tenga el mensaje en el registro de log.</param>
        void Register(object Msg, LogMessageType LogMsgType);

        /// <summary>
        /// Imprime la excepción y la almacena en el nivel indicado.
        /// </summary>
        /// <param name="Msg">Parámetro libre que se registrará en el log.</param>
        /// <param name="MsgException">Excepción a imprimir</param>
        /// <param name="LogMsgType">Nivel que se desea tenga el mensaje en el registro de log.</param>
        void Register(object Msg, Exception MsgException, LogMessageType LogMsgType);
		

		/// <summary>
		/// Imprimir en el nivel debug de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		void Debug(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel debug de la interface.
		/// </summary>
		/// <param name="Msg">Texto</param>
		/// <param name="oExcepcion">Excepción</param>
		void Debug(object Msg, Exception oExcepcion);

		/// <summary>
		/// Imprimir en el nivel info de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		void Info(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel info de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		/// <param name="oExcepcion">Excepción</param>
		void Info(object Msg, Exception oExcepcion);

		/// <summary>
		/// Imprimir en el nivel warning de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		void Warning(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel warning de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		/// <param name="oExcepcion">Excepción</param>
		void Warning(object Msg, Exception oExcepcion);

		/// <summary>
		/// Imprimir en el nivel error de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción.</param>
		void Error(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel error de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción.</param>
		/// <param name="oExcepcion">Excepción</param>
		void Error(object Msg, Exception oExcepcion);

		/// <summary>
		/// Imprimir en el nivel fatal de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		void Fatal(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel fatal de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		/// <param name="oExcepcion">Excepción</param>
		void Fatal(object Msg, Exception oExcepcion);

		/// <summary>
		/// Imprimir en el nivel trace de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		void Trace(object Msg);

		/// <summary>
		/// Imprimir un mensaje para el nivel trace de la interface.
		/// </summary>
		/// <param name="Msg">Texto o Excepción</param>
		/// <param name="oExcepcion">Excepción</param>
		void Trace(object Msg, Exception oExcepcion);
	}
}
