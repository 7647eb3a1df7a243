namespace CommonUtils.Interface {
	using System.ServiceModel.Channels;

	/// <summary>
	/// Класс для записи сообщений, передаваемых по wcf.
	/// </summary>
	public interface ILogWriter {
		/// <summary>
		/// Записывает входящее или исходящее сообщение.
		/// </summary>
		void Write(Message message, bool isOutgoing);
	}
}
