using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // Start-up, tutorial, log-in, guest, register, profile, password, log-out and account deletion (issue 9),
    // driven on the phone as a user drives them; the phone has seen the tutorial once, so Login() (no saved user) starts at the Login page.
    public class AcessoTests : NovoAparelho
    {
        public AcessoTests()
        {
            // A first start on the fresh data folder shows the tutorial. Doing it here, before any
            // test step, makes a test's later Starts go to Login, the tabs or a pending rating
            // instead.
            phone.Start();
        }

        string Login()
        {
            // Without this, a user saved by an earlier log-in would make Start open the tabs or a
            // pending rating rather than Login.
            Util.Global.IUsuario.ExcluirUsuarioLocal();
            var tela = phone.Start();
            Assert.StartsWith("== Login ==", tela);
            return tela;
        }

        /// <summary>
        /// It always starts from a fresh Login page, so calling it twice in a test switches user.
        /// It returns the screen after tapping Entrar, such as the tabs or the rating page.
        /// </summary>
        string Entrar(string login, string senha)
        {
            Login();
            return EntrarNoLogin(login, senha);
        }

        /// <summary>
        /// Read anew on each use. It is null after Sair, a deleted account, a refused session or
        /// Login().
        /// </summary>
        static Model.Usuario Salvo => Util.Global.IUsuario.BuscarUsuarioLocal();

        [Fact]
        public void ComoUsarVoltaAoMaisEOTutorialDaNovaVersaoEntraComOUsuarioSalvo()
        {
            Entrar("joao@valvalia.com.br", "4321");
            phone.Do("tap Mais");
            Assert.StartsWith("== Tutorial ==", phone.Do("tap \"Como usar\""));
            Assert.Contains("*Mais*", phone.Do("tap FecharTutorial_Tapped"));

            // With versions.txt gone from the phone's data folder, the next start shows the
            // tutorial again. Closing it then enters as the saved user, straight to the tabs and
            // not through Login.
            File.Delete(Path.Combine(pasta, "versions.txt"));
            Assert.StartsWith("== Tutorial ==", phone.Start());
            phone.Do("tap FecharTutorial_Tapped");
            Assert.IsType<eCommerce.Views.TabMainPage>(DeviceHost.CurrentPage);
            Assert.Equal("joao@valvalia.com.br", eCommerce.Global.UsuarioGlobal.Email);
        }

        // In the seed, João has no order waiting for a rating and Maria's delivered order 1002 waits for hers; no test rates it.
        [Fact]
        public void UsuarioSalvoAbreAsAbasOuAAvaliacaoPendente()
        {
            Entrar("joao@valvalia.com.br", "4321");
            Assert.Contains("tabs: *Início*", phone.Start());
            Assert.IsType<eCommerce.Views.TabMainPage>(DeviceHost.CurrentPage);
            // The transaction code that opens a transaction for the other seeded user in
            // PushDeTransacaoAbreATransacao is not found for this one. The app shows an error and,
            // after OK, stays on the tabs with the user still saved.
            var extras = new Bundle();
            extras.PutString("codigoNotificacao", "c0a80101-0000-4000-8000-000000000001");
            extras.PutString("tipoNotificacao", "TRANSACAO");
            Assert.Contains("-- alert: Erro\nTransação não encontrada.", phone.Start(extras));
            Assert.Contains("tabs: *Início*", phone.Do("answer OK"));
            Assert.Equal("joao@valvalia.com.br", Salvo.Email);

            Entrar("maria@valvalia.com.br", "1234");
            // On the same start path, a saved user whose delivered order awaits a rating gets the
            // rating page instead of the tabs.
            Assert.StartsWith("== AvaliarPedido ==\nNão avaliar\nAvaliação do Pedido 1002", phone.Start());
        }

        [Fact]
        public void PushDeTransacaoAbreATransacao()
        {
            Entrar("maria@valvalia.com.br", "1234");
            var extras = new Bundle();
            extras.PutString("codigoNotificacao", "c0a80101-0000-4000-8000-000000000001");
            extras.PutString("tipoNotificacao", "TRANSACAO");

            // Started with the extras of a TRANSACAO push for a transaction of this user, the app
            // opens that transaction's detail instead of the tabs.
            var tela = phone.Start(extras);

            Assert.IsType<eCommerce.Views.TransacaoDetalhe>(DeviceHost.CurrentPage);
            Assert.Contains("Uso de 150 pontos na loja ValvaLia Centro", tela);
        }

        [Fact]
        public void SessaoRecusadaPedeNovoLogin()
        {
            // The store holds passwords as SHA1 hashes, as the app saves them. This one is the
            // hash of a password the server refuses, so the log-in done at start-up fails.
            Util.Global.IUsuario.SalvarUsuarioLocal(new Model.Usuario { Email = "joao@valvalia.com.br", Senha = Util.Rotinas.SHA1("0000"), CdEmpresa = Ambiente.CdEmpresa });

            var alerta = phone.Start();

            Assert.Contains("-- alert: Login\nSessão expirada, por favor refaça o login!\nE-mail/CPF ou senha inválidos", alerta);
            // The store is already empty while the alert is still open; OK then lands on Login.
            Assert.Null(Salvo);
            Assert.StartsWith("== Login ==", phone.Do("answer OK"));
        }

        [Fact]
        public void EntraPorEmailOuPorCpfESalvaOUsuario()
        {
            Login();
            phone.Do("type entryEmail joao@valvalia.com.br");
            phone.Do("type entrySenha 0000");
            var login = (eCommerce.ViewModel.LoginViewModel)DeviceHost.CurrentPage.BindingContext;
            // Three executions run in one Run with a password the server refuses. The test expects
            // a single error alert, so once it is answered no further alert is left: the repeats
            // raise none of their own.
            DeviceHost.Run(() => { login.LoginCommand.Execute(null); login.LoginCommand.Execute(null); login.LoginCommand.Execute(null); });
            Assert.DoesNotContain("-- alert", phone.Do("answer OK"));

            Assert.Contains("tabs: *Início*", Entrar("joao@valvalia.com.br", "4321"));
            Assert.Equal("joao@valvalia.com.br", Salvo.Email);

            // A CPF typed with its mask logs in like an e-mail. The store keeps it as digits only
            // (529.982.247-25 becomes 52998224725) and the password as its SHA1 hash.
            Assert.StartsWith("== AvaliarPedido ==", Entrar("529.982.247-25", "1234"));
            Assert.Equal("52998224725", Salvo.Cpf);
            Assert.Equal(Util.Rotinas.SHA1("1234"), Salvo.Senha);
        }

        [Fact]
        public async Task EsqueciMinhaSenhaTrocaASenhaDoCadastro()
        {
            var email = (await Ambiente.NovoCadastro()).Email;
            Login();
            // With the field empty, the link only warns; no confirmation is asked.
            Assert.Contains("-- alert: Redefinir senha\nFavor informar um e-mail ou CPF válido!", phone.Do("tap \"Esqueci minha senha\""));
            phone.Do("answer OK");

            phone.Do("type entryEmail naoexiste@valvalia.com.br");
            phone.Do("tap \"Esqueci minha senha\"");
            // An unknown e-mail is still asked for confirmation first; the server's refusal shows
            // only after Sim.
            Assert.Contains("E-mail ou CPF não cadastrado.", phone.Do("answer Sim"));
            phone.Do("answer OK");

            phone.Do($"type entryEmail {email}");
            Assert.Contains("Uma nova senha será enviada ao email cadastrado, a senha atual será descartada. \n\n Deseja continuar?", phone.Do("tap \"Esqueci minha senha\""));
            Assert.Contains("A sua nova senha foi enviada com sucesso para o e-mail cadastrado!", phone.Do("answer Sim"));
            // The new password is not shown on screen, so the change is proved by the registration
            // password 2468 no longer logging in.
            await Assert.ThrowsAsync<Exception>(() => Ambiente.Logar(email, "2468"));
        }

        [Fact]
        public void ConvidadoEntraEOMaisOMandaAoLogin()
        {
            Login();
            var login = (eCommerce.ViewModel.LoginViewModel)DeviceHost.CurrentPage.BindingContext;
            // Both executions run inside one Run, and IsBusy is read before it returns. The test
            // expects it to be still true, with the guest session set and nothing saved to the
            // store.
            Assert.True(DeviceHost.Run(() => { login.ConvidadoLoginCommand.Execute(null); login.ConvidadoLoginCommand.Execute(null); return login.IsBusy; }));
            Assert.True(eCommerce.Global.UsuarioGlobal.IsConvidado);
            Assert.Null(Salvo);
            // The Mais tab greets a guest with a prompt to log in instead of profile data.
            Assert.Contains("Convidado\nFaça seu login ou cadastre-se.", phone.Do("tap Mais"));

            // For a guest, the profile entry offers the Login page, and Sim goes there.
            Assert.Contains("-- alert: Convidado", phone.Do("tap \"Meu perfil\""));
            Assert.StartsWith("== Login ==", phone.Do("answer Sim"));
            // Back on the Login page asks whether to leave the app; Não keeps it running, so the
            // guest entry can be used again.
            Assert.Contains("-- alert: Sair\nDeseja sair do aplicativo?", phone.Do("back"));
            phone.Do("answer Não");
            phone.Do("tap \"Entrar como convidado\"");
            phone.Do("tap Mais");
            // For a guest, Sair returns to Login as it does for a logged-in user.
            Assert.StartsWith("== Login ==", phone.Do("tap Sair"));
        }

        [Fact]
        public void CadastroConfereCpfESenhasEEntra()
        {
            // A new valid CPF per run keeps the CPF and the e-mail built from it from clashing
            // with registrations made earlier on the server, which lives for the whole test
            // process.
            var cpf = Ambiente.CpfAleatorio();
            Login();
            phone.Do("tap Cadastre-se");
            foreach (var (campo, valor) in new[] { ("entryNome", "Carla"), ("entryEmail", $"carla{cpf}@valvalia.com.br"), ("entryEmailConfirmacao", $"carla{cpf}@valvalia.com.br"),
                ("entryNascimento", "15/03/1990"), ("entryCelular", "(11) 98765-4321"), ("entryCpf", "123.456.789-00"), ("entrySenha", "1357"), ("entryConfirmacao", "1358") })
                phone.Do($"type {campo} {valor}");
            phone.Do("check chkTermos");

            // The CPF is checked before the passwords. With both wrong, only the CPF error shows,
            // and the password mismatch appears once the CPF is fixed.
            Assert.Contains("-- alert: Erro\nInforme um CPF válido!", phone.Do("tap Cadastrar"));
            phone.Do("answer OK");
            phone.Do($"type entryCpf {cpf}");
            Assert.Contains("-- alert: Erro\nSenhas não conferem!", phone.Do("tap Cadastrar"));
            phone.Do("answer OK");
            phone.Do("type entryConfirmacao 1357");

            // A valid registration logs in at once and saves the user, landing on the tabs with no
            // Login step.
            Assert.Contains("tabs: *Início*", phone.Do("tap Cadastrar"));
            Assert.Contains($"Carla\ncarla{cpf}@valvalia.com.br", phone.Do("tap Mais"));
            Assert.Equal(cpf, Salvo.Cpf);
        }

        [Fact]
        public async Task PerfilMostraAFotoESalvaOsDados()
        {
            await Ambiente.NovoCliente();
            // The customer's photo is set on the server as this data URI before the app starts.
            var foto = "data:image/png;base64," + Convert.ToBase64String(new byte[] { 137, 80, 78, 71 });
            await Api.Cliente.FotoPutAsync(new Model.Cliente { Foto = new Model.ClienteFoto { Foto = foto } });
            phone.Start();

            phone.Do("tap Mais");
            // Tela walks every visible element under the page, so the avatar is found wherever it
            // sits in the Mais tab.
            var avatar = Tela(DeviceHost.CurrentPage).OfType<AvatarView>().Single();
            // The avatar is built from the photo's data URI as a stream source, not loaded from a
            // URL.
            Assert.IsType<StreamImageSource>(avatar.Source);
            Assert.StartsWith("== Meu perfil ==", phone.Do("tap \"Meu perfil\""));
            phone.Do("type entryNome Carla");
            phone.Do("type entryNascimento 16/03/1990");
            // Saving returns to the Mais tab. The server then holds the new name and birth date,
            // while the photo uploaded earlier stays as it was.
            Assert.Contains("*Mais*", phone.Do("tap Salvar"));

            var cliente = await Api.Cliente.ClienteGetAsync();
            Assert.Equal("Carla", cliente.Nome);
            Assert.Equal(new DateTime(1990, 3, 16), cliente.Nascimento);
            Assert.Equal(foto, cliente.Foto.Foto);
        }

        /// <summary>
        /// The walk is depth-first, with each child before its own descendants. For a page holding
        /// a layout that holds a label, it yields the layout, then the label.
        /// </summary>
        static IEnumerable<Element> Tela(Element e) => DeviceHost.VisibleChildren(e).SelectMany(c => Tela(c).Prepend(c));

        [Fact]
        public async Task TrocarSenhaConfereASenhaNovaEGuardaNoAparelho()
        {
            var email = (await Ambiente.NovoCliente()).Email;
            // Ambiente.NovoCliente has already logged the customer in with 2468, and the test
            // expects this Start to open the tabs as him.
            phone.Start();
            phone.Do("tap Mais");
            phone.Do("tap \"Trocar senha\"");
            phone.Do("type entrySenhaAntiga 2468");
            phone.Do("type entryNovaSenha 1357");
            phone.Do("type entryConfirmaSenha 1358");
            Assert.Contains("-- alert: Erro\nSenhas não conferem!", phone.Do("tap Alterar"));
            phone.Do("answer OK");
            phone.Do("type entryConfirmaSenha 1357");

            Assert.Contains("-- alert: Senha\nSenha alterada com sucesso!", phone.Do("tap Alterar"));
            Assert.Contains("*Mais*", phone.Do("answer OK"));
            // The store gets the new password's SHA1 hash, which lets the next Start log in with
            // it and reach the tabs, while the server refuses the old one.
            Assert.Equal(Util.Rotinas.SHA1("1357"), Salvo.Senha);
            Assert.Contains("tabs: *Início*", phone.Start());
            await Assert.ThrowsAsync<Exception>(() => Ambiente.Logar(email, "2468"));
        }

        [Fact]
        public async Task ExcluirContaPedeASenhaEVoltaAoLogin()
        {
            var email = (await Ambiente.NovoCliente()).Email;
            phone.Start();
            phone.Do("tap Mais");
            phone.Do("tap \"Excluir conta\"");
            phone.Do("tap CONTINUAR");
            // A wrong password is refused on the EXCLUIR tap, before the confirmation question is
            // asked.
            phone.Do("type entrySenha 1111");
            Assert.Contains("-- alert: Ops!\nSenha inválida!", phone.Do("tap EXCLUIR"));
            phone.Do("answer OK");
            phone.Do("type entrySenha 2468");

            Assert.Contains("Tem certeza que deseja excluir sua conta?", phone.Do("tap EXCLUIR"));
            // The session token is spoiled just before Sim. The deletion is still expected to
            // succeed, the user store to be emptied and the account to be gone on the server.
            eCommerce.Global.UsuarioGlobal.Token = "expirado";
            Assert.Contains("-- alert: Conta\nConta excluída com sucesso! ", phone.Do("answer Sim"));
            Assert.StartsWith("== Login ==", phone.Do("answer OK"));
            Assert.Null(Salvo);
            await Assert.ThrowsAsync<Exception>(() => Ambiente.Logar(email, "2468"));
        }

        [Fact]
        public void SairVoltaAoLoginEVoltarPerguntaSeSaiDoApp()
        {
            Entrar("joao@valvalia.com.br", "4321");
            phone.Do("tap Mais");
            // Sair clears the saved user and goes to Login. Pressing back on Login then asks
            // whether to leave the app, and Não stays on Login.
            Assert.StartsWith("== Login ==", phone.Do("tap Sair"));
            Assert.Null(Salvo);
            Assert.Contains("-- alert: Sair\nDeseja sair do aplicativo?", phone.Do("back"));
            Assert.StartsWith("== Login ==", phone.Do("answer Não"));

            Entrar("joao@valvalia.com.br", "4321");
            // Right after a log-in, back on the tabs asks the same question. Only Sim ends the
            // app, which phone.Ended reports.
            Assert.Contains("-- alert: Sair\nDeseja sair do aplicativo?", phone.Do("back"));
            phone.Do("answer Não");
            Assert.False(phone.Ended);
            phone.Do("back");
            phone.Do("answer Sim");
            Assert.True(phone.Ended);
        }

        // The phone's own push token (App keeps it) reaches the server with the log-in; the server prints what it recorded.
        [Fact]
        public void OTokenDoPushDoAparelhoVaiAoServidorAoEntrar()
        {
            var console = Console.Out;
            var servidor = new StringWriter();
            // The in-process server writes to Console, so swapping Console.Out captures its lines.
            // The finally restores the writer even when the log-in throws, for the other tests
            // that share the process.
            Console.SetOut(servidor);
            try
            {
                Entrar("joao@valvalia.com.br", "4321");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The expected line ties the log-in to the token held in
            // eCommerce.Global.FirebaseToken and to company 118, the CdEmpresa the tests use.
            // NovoAparelho.Dispose clears that token afterwards.
            Assert.Contains($"EcomServer: token do aparelho {eCommerce.Global.FirebaseToken}: IdAplicativo 5, CdEmpresa 118, Logado True", servidor.ToString());
        }
    }
}
