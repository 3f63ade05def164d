using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using CyneRex.Platform.Runtime;

namespace ProxyChecker2
{
	// ReSharper disable UnusedMember.Local
	// ReSharper disable NotAccessedField.Local
	/// <summary>
	/// Класс инициализации сервисов. Здесь регистрируем сюда IServiceCollection
	/// </summary>
	class Startup
	{
		private readonly string[] _args;

		public Startup(IConfiguration configuration, string[] args)
		{
			_args = args;
			Configuration = configuration;
		}

		/// <summary>
		/// Конфигурация для приложения.
		/// </summary>
		public IConfiguration Configuration { get; }

		/// <summary>
		/// Настройка зависимостей для приложения.
		/// </summary>
		/// <param name="sp"> Текущий <see cref="IServiceProvider"/>. </param> 
		public static void Configure(IServiceProvider sp)
		{
			sp.UsePlatformRuntime(new RuntimeContext());
			RuntimeContext.DefaultContext = new RuntimeContext
			{
				ServiceProvider = sp
			};
		}
	}
}
