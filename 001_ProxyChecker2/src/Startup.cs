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
		/// Регистрация сервисов приложения. The program's managers are its own singletons
		/// (GlobalManager) and none of its code resolves a service, so the container holds what the
		/// host registers itself (configuration, environment, lifetime).
		/// </summary>
		public void ConfigureServices(IServiceCollection services)
		{
		}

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
