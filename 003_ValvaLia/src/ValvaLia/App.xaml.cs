/*
 * Starts the app by registering message, navigation and local-user services, setting globals and
 * showing a blank page, then choosing the real start page asynchronously. The start page depends
 * on launch history, on a locally stored user that is posted back to the server, and on the
 * notification type passed in. The Firebase push token is copied to a global at construction and
 * posted again each time it refreshes.
 */
using eCommerce;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace ValvaLia
{
    public partial class App : Application
    {
        /// <summary>
        /// Launch-history values cached by UsuarioLogado and used only to decide whether to show
        /// the tutorial.
        /// </summary>
        bool _FirstLaunch;
        bool _FirstLaunchCurrent;
        string _CurrentVersion;

        public App(string codigoNotificacao, string tipoNotificacao)
        {
            InitializeComponent();
            // Must run before UsuarioLogado reads the IsFirstLaunch flags, so that this launch is
            // recorded in the version history.
            VersionTracking.Track();
            // These registrations must come before the DependencyService.Get calls in
            // UsuarioLogado, or those calls cannot return these implementations.
            DependencyService.Register<eCommerce.ViewModel.Interface.IMessageService, eCommerce.Views.Implementacao.MessageService>();
            DependencyService.Register<eCommerce.ViewModel.Interface.INavigationService, ValvaLia.Views.Implementacao.NavigationService>();
            DependencyService.Register<Util.IUsuarioLocal, eCommerce.Dal.UsuarioLocal>();
            GlobalCalveLio.SetaVariavelGlobal();
            // UsuarioLogado is async void and returns at its first await, so MainPage needs a
            // placeholder until the real page is assigned.
            MainPage = new ContentPage();
            UsuarioLogado(codigoNotificacao, tipoNotificacao);
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                eCommerce.Global.FirebaseToken = p.Token; 
                eCommerce.Global.FirebaseTokenPost();
            };

            // Sets the token known at startup; the OnTokenRefresh handler above overwrites it and
            // posts the new value.
            eCommerce.Global.FirebaseToken = CrossFirebasePushNotification.Current.Token;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
        }
        private async void UsuarioLogado(string codigoNotificacao, string tipoNotificacao)
        {
            try
            {
                _FirstLaunch = VersionTracking.IsFirstLaunchEver;
                _FirstLaunchCurrent = VersionTracking.IsFirstLaunchForCurrentVersion;
                _CurrentVersion = VersionTracking.CurrentVersion;
                Util.Global.IUsuario = DependencyService.Get<Util.IUsuarioLocal>();
                eCommerce.Global.MessageService = DependencyService.Get<eCommerce.ViewModel.Interface.IMessageService>();
                eCommerce.Global.NavigationService = DependencyService.Get<eCommerce.ViewModel.Interface.INavigationService>();
                eCommerce.Global.Closer = DependencyService.Get<eCommerce.ViewModel.Interface.ICloseApplication>();
                eCommerce.Global.Versao = DependencyService.Get<eCommerce.ViewModel.Interface.IAppVersionAndBuild>();
                // The tutorial shows on the very first install, or on the first launch after
                // updating to exactly "2.0.3"; updating to any other version skips it.
                if (_FirstLaunch || (_FirstLaunchCurrent && _CurrentVersion == "2.0.3"))
                {
                    _FirstLaunchCurrent = false;
                    MainPage = new NavigationPage(new ValvaLia.Views.Tutorial(true));
                }
                else
                {
                    Model.Usuario user = null;
                    try
                    {
                        // A failure reading local storage is treated like having no stored user,
                        // so the app goes to Login.
                        user = Util.Global.IUsuario.BuscarUsuarioLocal();
                    }
                    catch { }
                    if (user != null)
                    {
                        try
                        {
                            // Posting the stored user revalidates the session; if this throws, the
                            // catch below deletes the local user and shows Login.
                            user = await Api.Usuario.UsuarioPostAsync(user, false);
                            eCommerce.Global.UsuarioGlobal = user;
                            eCommerce.Global.FirebaseTokenPost(true);
                            // The main tabs are set first, so a failure in the follow-up calls
                            // only shows a message and leaves this page in place.
                            MainPage = new NavigationPage(new eCommerce.Views.TabMainPage(false));

                            try
                            {
                                var pedidos = await Api.Ecommerce.PedidoParaAvaliacaoGetAsync();
                                // A TRANSACAO notification takes priority over orders awaiting
                                // review; codigoNotificacao must parse as a Guid, or the catch
                                // below reports the error.
                                if (tipoNotificacao == "TRANSACAO")
                                {
                                    Model.Transacao transacao = await Api.Cliente.TransacaoGetAsync(new Guid(codigoNotificacao));
                                    MainPage = new NavigationPage(new eCommerce.Views.TransacaoDetalhe(transacao));
                                }
                                else if (pedidos != null && pedidos.Count > 0)
                                    MainPage = new NavigationPage(new eCommerce.Views.AvaliarPedido(pedidos));
                                else
                                    MainPage = new NavigationPage(new eCommerce.Views.TabMainPage(false));
                            }
                            catch (Exception ex)
                            {
                                await eCommerce.Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Deleting the stored user makes the next launch go straight to Login
                            // instead of retrying the expired session.
                            Util.Global.IUsuario.ExcluirUsuarioLocal();
                            await eCommerce.Global.MessageService.ShowMessageAsync("Sessão expirada, por favor refaça o login!\n" + ex.Message, "Login");
                            MainPage = new NavigationPage(new eCommerce.Views.Login());
                        }
                    }
                    else
                        MainPage = new NavigationPage(new eCommerce.Views.Login());

                }
            }
            catch (Exception ex)
            {
                await eCommerce.Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }
    }
}
