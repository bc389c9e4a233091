/*
 * Static helpers that call the CRM web service to log in, refresh the token, read the points
 * balance, delete the account and fetch a visitor account. Each call builds a new Servico and
 * sends or receives JSON. Login and visitor fetch merge the server reply with local data and
 * company settings from Empresa.EmpresaGetAsync. Several methods read or replace the shared
 * Util.Global.UsuarioGlobal and persist it through Global.IUsuario.SalvarUsuarioLocal. Token
 * refresh and deletion resend the stored email, CPF, password and company code, so UsuarioGlobal
 * must already be set.
 */
using System;
using System.Net.Http;
using Util;
using Model;
using static Util.Rotinas;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Api
{
	public class Usuario
	{
		/// <summary>
		/// Returns null when the server answers null. A guest login returns the caller's own object
		/// with company flags and the server token. Any other login returns the server object,
		/// overlaid with the caller's identity fields and company settings, and saves it locally.
		/// </summary>
		public static async System.Threading.Tasks.Task<Model.Usuario> UsuarioPostAsync(Model.Usuario login, bool atualizaDataUltimoLogin)
		{
			try
			{
				string path = "crm/login/";
				Servico servico = new Servico();
				Model.Usuario Usuarioresult;

				if (login.IsConvidado)
				{
					int? cdEmpresa = login.CdEmpresa;
					// The company code is cleared so that NullValueHandling.Ignore leaves it out
					// of the guest request. The saved copy is used for the company lookup, so
					// CdEmpresa must be set beforehand.
					login.CdEmpresa = null;
					string json = JsonConvert.SerializeObject(login, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
					Usuarioresult = await servico.PostAsync<Model.Usuario>(path, json);
					// The company lookup runs before the login result is checked.
					var dadosEmpresa = await Empresa.EmpresaGetAsync(cdEmpresa.Value);

					if (Usuarioresult != null)
					{
						login.UsaECOM = dadosEmpresa.UsaEcom;
						login.UsaCRM = dadosEmpresa.UsaCRM;
						login.UsaCashback = dadosEmpresa.UsaCashback;
						login.AppTxOfertaTV = dadosEmpresa.AppTxOfertaTV;
						login.AppTxCupom = dadosEmpresa.AppTxCupom;
						login.CdMenuOpcaoTermosDeUso = dadosEmpresa.CdMenuOpcaoTermosDeUso;
						login.CdMenuOpcaoPoliticaPrivacidade = dadosEmpresa.CdMenuOpcaoPoliticaPrivacidade;
						login.CdMenuOpcaoSobreNos = dadosEmpresa.CdMenuOpcaoSobreNos;
						login.CdMenuOpcaoTrocaDevolucao = dadosEmpresa.CdMenuOpcaoTrocaDevolucao;
						login.NmEmpresa = dadosEmpresa.Nome;
						// From the server reply, only the token is kept for guests.
						login.Token = Usuarioresult.Token;
						return login;
					}
				}
				else
				{
					
					string json = JsonConvert.SerializeObject(login, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
					Usuarioresult = await servico.PostAsync<Model.Usuario>(path, json);
					if (Usuarioresult == null)
						return null;
					Usuarioresult.Nome = login.Nome;
					Usuarioresult.Email = login.Email;
					Usuarioresult.Cpf = login.Cpf;
					Usuarioresult.Senha = login.Senha;
					Usuarioresult.CdEmpresa = login.CdEmpresa;
					Usuarioresult.acessoSiteCRM = login.acessoSiteCRM;
					// The last-login date comes from the current global user. It is replaced by
					// today's date below only when atualizaDataUltimoLogin is true.
					Usuarioresult.DtUltimoLogin = Global.UsuarioGlobal?.DtUltimoLogin;
					var dadosEmpresa = await Empresa.EmpresaGetAsync(login.CdEmpresa.Value);

					Usuarioresult.UsaECOM = dadosEmpresa.UsaEcom;
					Usuarioresult.UsaCRM = dadosEmpresa.UsaCRM;
					Usuarioresult.UsaCashback = dadosEmpresa.UsaCashback;
					Usuarioresult.AppTxOfertaTV = dadosEmpresa.AppTxOfertaTV;
					Usuarioresult.AppTxCupom = dadosEmpresa.AppTxCupom;
					Usuarioresult.CdMenuOpcaoTermosDeUso = dadosEmpresa.CdMenuOpcaoTermosDeUso;
					Usuarioresult.CdMenuOpcaoPoliticaPrivacidade = dadosEmpresa.CdMenuOpcaoPoliticaPrivacidade;
					Usuarioresult.CdMenuOpcaoSobreNos = dadosEmpresa.CdMenuOpcaoSobreNos;
					Usuarioresult.CdMenuOpcaoTrocaDevolucao = dadosEmpresa.CdMenuOpcaoTrocaDevolucao;
					Usuarioresult.ObrigaAvaliacaoPedido = dadosEmpresa.ObrigaAvaliacaoPedido;
					Usuarioresult.NmEmpresa = dadosEmpresa.Nome;
					Usuarioresult.UsuarioVisitante = login.UsuarioVisitante;
					// A visitor keeps whatever UsuarioLogado value the server returned.
					if (!login.UsuarioVisitante)
					{
						Usuarioresult.UsuarioLogado = true;
					}


					if (atualizaDataUltimoLogin) {
						Usuarioresult.DtUltimoLogin = DateTime.Today;
					}

					Global.IUsuario.SalvarUsuarioLocal(Usuarioresult);
					return Usuarioresult;
				}
				// This is reached only when a guest login gets a null reply.
				return null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static async System.Threading.Tasks.Task<Model.Usuario> BuscarTokenPostAsync()
		{
			try
			{
				// Guests without an email are skipped, because there are no credentials to resend.
				if (Util.Global.UsuarioGlobal.IsConvidado && string.IsNullOrEmpty(Util.Global.UsuarioGlobal.Email))
					return null;

				string json = JsonConvert.SerializeObject(new Model.Usuario
				{
					Email = Util.Global.UsuarioGlobal.Email,
					Cpf = Util.Global.UsuarioGlobal.Cpf,
					Senha = Util.Global.UsuarioGlobal.Senha,
					CdEmpresa = Util.Global.UsuarioGlobal.CdEmpresa
				});

				string path = "crm/login/";
				Servico servico = new Servico();
				var response = await servico.PostAsync<Model.Usuario>(path, json);

				// The new token and club status are written onto the global user and saved. The
				// method always returns null, so callers must read UsuarioGlobal.
				if (response != null)
				{
					Util.Global.UsuarioGlobal.Token = response.Token;
					Util.Global.UsuarioGlobal.CdStatusClube = response.CdStatusClube;
					Util.Global.IUsuario.SalvarUsuarioLocal(Util.Global.UsuarioGlobal);
				}

				return null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static async System.Threading.Tasks.Task<int> UsuarioSaldoGetAsync()
		{
			try
			{
				string path = "crm/clientes/SaldoPontos";
				Servico servico = new Servico();
				int? response = await servico.GetItemAsync<int?>(path);

				// A null reply from the service counts as a balance of 0.
				return response ?? 0;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static async System.Threading.Tasks.Task<Model.Usuario> DeleteUsuarioPostAsync()
		{
			try
			{
				if (Util.Global.UsuarioGlobal.IsConvidado && string.IsNullOrEmpty(Util.Global.UsuarioGlobal.Email))
					return null;

				string json = JsonConvert.SerializeObject(new Model.Usuario
				{
					Email = Util.Global.UsuarioGlobal.Email,
					Cpf = Util.Global.UsuarioGlobal.Cpf,
					Senha = Util.Global.UsuarioGlobal.Senha,
					CdEmpresa = Util.Global.UsuarioGlobal.CdEmpresa
				});

				string path = "crm/clientes/DeleteCliente";
				Servico servico = new Servico();
				// The method returns null whatever the delete call answers.
				await servico.DeleteAsync<Model.Usuario>(path, json);

				return null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static async System.Threading.Tasks.Task<Model.Usuario> RetornaUsuarioVisitante(int cdEmpresa)
		{
			try
			{
				// For example, cdEmpresa 5 gives "v2/crm/clientes/empresa/5/GetVisitante".
				string path = "v2/crm/clientes/empresa/" + cdEmpresa + "/GetVisitante";
				Servico servico = new Servico();
				Model.Usuario response = await servico.GetItemAsync<Model.Usuario>(path);

				if (response != null)
				{
					response.IsConvidado = false;
					response.UsuarioLogado = false;
					response.UsuarioVisitante = true;
					// The password is the Util.Rotinas.SHA1 of the client code as a string, so
					// later token requests can resend it.
					response.Senha = Util.Rotinas.SHA1(response.CdCliente.ToString());
					// The whole global user is replaced by the visitor account and saved. The
					// method still returns null.
					Util.Global.UsuarioGlobal = response;
					Util.Global.IUsuario.SalvarUsuarioLocal(Util.Global.UsuarioGlobal);
				}

				return null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
