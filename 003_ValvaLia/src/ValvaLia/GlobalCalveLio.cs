/*
 * Configures a shared static settings object for one storefront build: a single entry method
 * copies a fixed company code, colour strings, tab colours, four formatted texts, a table of
 * custom UI labels and an application id into eCommerce.Global. The texts come from a private
 * builder that turns a TipoTexto value into a one-span FormattedString. The labels come from a
 * static property that builds a fresh dictionary on each read. Nothing is read back from Global
 * here, so these values exist in Global only after SetaVariavelGlobal has run.
 */
using System;
using System.Collections.Generic;
using eCommerce;
using Xamarin.Forms;
using static eCommerce.Global;

namespace ValvaLia
{
    /// <summary>
    /// Holds only static members and no instance state; everything it produces ends up in Global
    /// rather than in this class.
    /// </summary>
    public class GlobalCalveLio
    {
        /// <summary>
        /// Company code that SetaVariavelGlobal copies into Global. As a static readonly field it
        /// is fixed at type initialisation, so changing the company for this build means editing
        /// this value; other code can also read it directly without going through Global.
        /// </summary>
        public static readonly int CdEmpresa = 118;

        /// <summary>
        /// Writes every setting in one pass, and the order matters here: the tab colours copy
        /// CorLetra, so CorLetra must be set first. The texts and the dictionary are built fresh on
        /// each call, so running this method again replaces the objects in Global with new ones
        /// rather than changing the old ones.
        /// </summary>
        public static void SetaVariavelGlobal()
        {
            // Set unconditionally, so any status already held in Global is overwritten each time
            // this method runs.
            Global.CdStatusClienteAtual = 1;
            // The unqualified CdEmpresa on the right resolves to this class's own field, not to
            // Global.CdEmpresa brought in by the using static directive, because members of the
            // enclosing type are found first in name lookup; the line therefore copies 118 into
            // Global.
            Global.CdEmpresa = CdEmpresa;
            // Colours are kept as hex strings in #RRGGBB form; the background, text and selection
            // colours are set independently of each other.
            Global.CorFundo = "#E32227";//227, 34, 39
            Global.CorLetra = "#FFFFFF";
            Global.CorSelecao = "#D3D3D3";
            // Both tab colours receive the same string as the text colour, so selected and
            // unselected tabs get identical colours. The assignment copies the current string
            // reference, so a later change to CorLetra does not carry over to the tab colours.
            Global.UnselectedTabColor = Global.CorLetra;
            Global.SelectedTabColor = Global.CorLetra;

            // Each call to PageTexto allocates a new FormattedString, so the four Global fields
            // never share an instance and editing the spans of one leaves the others unchanged.
            Global.formattedStringHistoria = PageTexto(TipoTexto.Historia);
            Global.formattedStringPrivacidade = PageTexto(TipoTexto.Privacidade);
            Global.formattedStringTermoUso = PageTexto(TipoTexto.TermoUso);
            Global.formattedStringTrocaDevolucao = PageTexto(TipoTexto.TrocaDevolucao);

            // Reading the Dicionario property runs its getter once, and Global keeps that one
            // instance; any further read of the property would hand out a separate copy.
            Global.Dicionario = Dicionario;
            Global.IdAplicativo = 5;
        }

        /// <summary>
        /// Builds the display text for one TipoTexto value. Each handled case adds exactly one Span
        /// with FontAttributes.None, so the whole text renders in a single style, and newline
        /// characters inside the string are the only paragraph breaks. A value not covered by the
        /// switch adds no span and returns an empty FormattedString rather than throwing.
        /// </summary>
        static FormattedString PageTexto(TipoTexto tipo)
        {
            // Created before the switch, so every path, including an unmatched value, returns a
            // non-null object.
            FormattedString fs = new FormattedString();

            switch (tipo)
            {
                case TipoTexto.Historia:
                    fs.Spans.Add(new Span { Text = "Sua história aqui", FontAttributes = FontAttributes.None });
                    break;
                case TipoTexto.Privacidade:
                    // Two paragraphs joined with "\n\n", which gives one blank line between them
                    // inside the single span.
                    fs.Spans.Add(new Span { Text = "Preocupados com sua segurança e privacidade, o CalveLio desenvolveu um sistema de compras utilizando tecnologias e procedimentos eficientes, capaz de lhe proporcionar o máximo de proteção." + "\n\n" + "Todas as informações fornecidas por você ao CalveLio, são tratadas sob a mais absoluta confidencialidade. Nosso único objetivo ao cadastrá-lo é conhecê-lo melhor, para oferecermos a você um serviço mais personalizado e qualificado. Seus dados pessoais serão utilizados apenas para efetivar suas compras e para que possamos enviá-lo novidades pelo aplicativo. Em hipótese alguma, informações a seu respeito serão repassadas a terceiros.", FontAttributes = FontAttributes.None });
                    break;
                case TipoTexto.TermoUso:
                    // Several titled sections joined with "\n\n". The last two paragraphs repeat
                    // the privacy wording as a separate literal, so a change to the privacy case
                    // above has to be made here as well to keep both screens matching.
                    fs.Spans.Add(new Span { Text = "Ao baixar este aplicativo, você analisou, aceitou as condições de uso e concorda em cumpri-los. Se você, usuário,for menor de idade ou declarado incapaz em quaisquer aspectos,precisará da permissão de seus pais ou responsáveis que também deverão concordar com estes mesmos termos e condições." + "\n\n" + "LICENÇA LIMITADA - Você recebeu uma licença limitada,não transferível, não exclusiva, livre de royaltiese revogável para baixar, instalar, executar e utilizar este aplicativo em seu dispositivo. Você reconhece e concorda que o CalveLio Supermercados concede ao usuário uma licença exclusiva para uso e desta forma não lhe transfere os direitos sobre o produto.O aplicativo deverá ser utilizado por você, usuário. A venda, transferência, modificação, engenharia reversa ou distribuição bem como a cópia de textos,imagens ou quaisquer partes nele contido é expressamente proibida." + "\n\n" + "ALTERAÇÕES, MODIFICAÇÕES E RESCISÃO - O CalveLio Supermercados reserva-se no direito de, a qualquer tempo, modificar estes termos seja incluindo, removendo ou alterando quaisquer de suas cláusulas. Tais modificações terão efeito imediato. Após publicadas tais alterações, ao continuar com o uso do aplicativo,você terá aceitado e concordado em cumprir os termos modificados. O CalveLio Supermercados pode, de tempos em tempos, modificar ou descontinuar (temporária ou permanentemente) a distribuição ou a atualização deste aplicativo. O CalveLio Supermercados não é obrigado a fornecer nenhum serviço de suporte para este aplicativo. O usuário não poderá responsabilizar o CalveLio Supermercados nem seus diretores, executivos, funcionários, afiliados, agentes, contratados ou licenciadores por quaisquer modificações, suspensões ou descontinuidade do aplicativo." + "\n\n" + "CONSENTIMENTO PARA COLETA E USO DE DADOS - Você concorda que o CalveLio Supermercados pode coletar e usar dados técnicos de seu dispositivo tais como especificações, configurações, versões de sistema operacional, tipo de conexão à internet e afins." + "\n\n" + "ISENÇÃO DE GARANTIAS E LIMITAÇÕES DE RESPONSABILIDADE - Este aplicativo estará em contínuo desenvolvimento e pode conter erros e, por isso, o uso é fornecido 'no estado em que se encontra' e sob risco do usuário final. Na extensão máxima permitida pela legislação aplicável o CalveLio Supermercados e seus fornecedores isentam-se de quaisquer garantias e condições expressas ou implícitas incluindo, sem limitação, garantias de comercialização, adequação a um propósito específico, titularidade e não violação no que diz respeito ao aplicativo e qualquer um de seus componentes ou ainda à prestação ou não de serviços de suporte." + "\n\n" + "O CalveLio Supermercados não garante, declara ou assegura que o uso deste aplicativo será ininterrupto ou livre de erros e você concorda que poderá ser removido por períodos indefinidos ou cancelar este aplicativo a qualquer momento sem que você seja avisado, também não garante, declara nem assegura que este aplicativo esteja livre de perda, interrupção, ataque, vírus, interferência, pirataria ou outra invasão de segurança e isenta-sede qualquer responsabilidade em relação à essas questões. Você é responsável pelo backup do seu próprio dispositivo.Em hipótese alguma o CalveLio Supermercados agentes, contratados ou licenciadores responsabilizar-se-ão por perdas ou danos causados pelo uso do aplicativo." + "\n\n" + "Preocupados com sua segurança e privacidade, o CalveLio desenvolveu um sistema de compras utilizando tecnologias e procedimentos eficientes, capaz de lhe proporcionar o máximo de proteção." + "\n\n" + "Todas as informações fornecidas por você ao CalveLio, são tratadas sob a mais absoluta confidencialidade. Nosso único objetivo ao cadastrá-lo é conhecê-lo melhor, para oferecermos a você um serviço mais personalizado e qualificado. Seus dados pessoais serão utilizados apenas para efetivar suas compras e para que possamos enviá-lo novidades pelo aplicativo. Em hipótese alguma, informações a seu respeito serão repassadas a terceiros.", FontAttributes = FontAttributes.None });
                    break;
                case TipoTexto.TrocaDevolucao:
                    // The return and exchange policy is one span built from section literals
                    // joined with +. The contact address written inside this text is its own
                    // literal, separate from the EmailContatoTrocaDevolucao entry in Dicionario,
                    // so updating one does not update the other. The items under section 4 are
                    // joined with "\n \n", so each blank line between them holds a single space.
                    fs.Spans.Add(new Span { Text = "1- Arrependimento ou desistência da compra" + "\n\n" + " Após o recebimento das suas compras, o cliente tem até 7 (sete) dias corridos para desistir da mesma. Para isso, será imprescindível que acione a SAC CalveLio pelo e-mail: sac@lojaexemplo.example. Os produtos devem estar em sua embalagem original, sem qualquer tipo de dano ou violada e com a respectiva nota fiscal. Serão necessárias as seguintes informações para a solicitação da troca: Nome, endereço, e-mail, número do pedido, número da nota fiscal, nomes dos produtos a serem devolvidos e motivo da desistência. ATENÇÃO! No caso de devolução total da compra, com pagamento por cartão de crédito, o estorno do valor da compra será realizado assim que o entregador voltar com as compras para nossa loja. A efetivação do estorno pode variar de acordo com a operadora do cartão. Para pagamentos em vale alimentação ou dinheiro, será concedido um crédito via vale-compra ou reembolso. "
                        + "\n\n" + "2- Trocas e Devoluções" + "\n\n" + " Ao conferir a entrega, caso alguma embalagem esteja violada ou danificada, esta poderá ser devolvida ao entregador e o contato deverá ser realizado com a loja do seu pedido. O telefone das lojas pode ser encontrado em nosso site ou no aplicativo ValvaLia Market. Estando ou não o entregador no local de entrega. Os produtos devem ser mantidos nas embalagens originais, e com todos seus componentes. O cliente optando devolver os produtos pelo entregador, as condições do produto devem ser anotadas no Comprovante de Recebimento. Se o cliente optar pelo reembolso do respectivo valor do produto, no caso do pagamento em dinheiro ou vale alimentação, será concedido um crédito via “vale-compra”, que pode ser utilizado na próxima compra realizada pelo site ou aplicativo CalveLio. No caso de cartão de crédito, o estorno do valor será efetuado posteriormente pelo setor Controle de Pagamentos. Se o cliente optar pela entrega de um novo produto, igual ou semelhante, o prazo é de até 24 horas para resolução, após o registro da ocorrência. Atenção! No caso de devolução parcial de produtos como, por exemplo, problemas com a qualidade, o estorno parcial será realizado assim que o entregador voltar e notificar a loja. A efetivação do estorno pode variar de acordo com a operadora do cartão. O cliente poderá trocar mercadoria não perecível desde que esteja em desacordo com as especificações constantes do pedido ou que possua vício de qualidade ou quantidade no prazo de 7 dias, contados da data de recebimento das mercadorias. Os produtos perecíveis nas condições acima poderão ser trocados no prazo de 24 horas. "
                        + "\n\n" + "3- Troca por erro operacional" + "\n\n" + "3.1 Quantidade e/ou tipo de produto errado Entrar em contato com a loja que seu pedido foi feito para ser agendada uma próxima visita com a entrega da mercadoria de acordo com o pedido e especificações. Caso o produto solicitado não esteja disponível em nossos estoques, entraremos em contato com as seguintes opções: Poderá ser feita a devolução do produto que estiver divergente do pedido e receber o valor integral de tal produto, através de estorno no cartão de crédito utilizado para a compra. Caso o pagamento tenha sido em dinheiro ou vale alimentação, o valor referente ficará como crédito para a próxima compra que realizar no CalveLio. Poderá ser feita a troca do produto que estiver divergente do pedido por um produto semelhante ou outro do mesmo valor. Produtos com preço superior ao preço do produto de troca, a diferença deverá ser paga pelo cliente. E, caso o preço do produto similar seja inferior ao preço do produto objeto de troca, a diferença será enviada ao cliente em espécie. "
                        + "\n\n" + "3.2 Produtos substituídos por similar" + "\n\n" + " Ao concluir o pedido, nosso sistema disponibiliza a opção de aceitar ou não a troca de produtos pedidos por outros similares, no caso de haver falta em estoque. Se você não autorizou a troca de produtos por similares e identificou alguma divergência entre o seu pedido e a compra recebida, poderá solicitar troca/devolução do item. Optando pela troca por produto similar ou outro produto, o prazo será de 24 horas a contar da data de registro da ocorrência. Optando pela devolução, no caso do pagamento da compra em cartão de crédito, realizaremos o estorno referente e caso seja dinheiro ou vale alimentação, o valor do produto ficará como crédito para a próxima compra que realizar no CalveLio. "
                        + "\n\n" + "3.3 Prazo para trocas e devoluções" + "\n\n" + " O cliente poderá trocar mercadoria não perecível desde que esteja em desacordo com as especificações constantes do pedido ou que possua vício de qualidade ou quantidade no prazo de 7 dias, contados da data de recebimento das mercadorias. Os produtos perecíveis nas condições acima poderão ser trocados no prazo de 24 horas. "
                        + "\n\n" + "3.4 Falta De Integridade Na Compra" + "\n\n" + " No caso de alguns produtos constantes no pedido não serem entregues, porém cobrados no cupom fiscal, o Cliente deverá comunicar tal fato a loja no prazo de até 7 (sete) dias. Após a ocorrência registrada, o prazo de resolução é de até 24 horas. "
                        + "\n\n" + "4- Cancelamento do pedido"
                        + "\n \n" + "4.1 O cliente pode cancelar o pedido em até 15 minutos após a finalização entrando em contato com a loja."
                        + "\n \n" + "4.2 Se o pedido já tiver sido processado e debitado no cartão de crédito do cliente e não tiver sido enviado, o mesmo será cancelado e efetuado o estorno no cartão de crédito utilizado para a compra."
                        + "\n \n" + "4.3 Caso o pedido já tenha sido processado e enviado, o cliente deverá recusar o recebimento da mercadoria no momento da entrega, solicitando o cancelamento e a restituição integral do valor pago. Assim que compra for devolvida ao centro de distribuição, faremos a restituição por meio de estorno no cartão de crédito ou vale alimentação utilizado para a compra."
                        + "\n \n" + "4.4 A solicitação de cancelamento deve ser feita pelo telefone da loja. Se o cliente recebeu o pedido, pagou sua compra com dinheiro e respeitou o prazo de desistência de 7 dias o valor pago será restituído ou, se o cliente preferir, ficará como crédito em vale-compra ou reembolso por transferência bancária."
                        + "\n \n" + "5- Cancelamento pela empresa" + "\n\n" + " Por razões especiais, o CalveLio Supermercados pode cancelar o pedido realizado pelo cliente nos seguintes casos: Falha no débito: se houver dificuldade em processar o pedido devido à forma de pagamento utilizada, entraremos em contato através de e-mail ou por telefone, informando as razões que inviabilizam o processo. O cliente tem a opção de sugerir uma outra forma de pagamento. Se persistir a falha, após as tentativas de contato, aguardaremos o prazo de 48 horas para retorno do cliente. Não havendo contato, o pedido será cancelado. Dados preenchidos incompletos: pedidos com erro e/ou ausência de dados que impossibilite finalizar o processo de compra, entraremos em contato através de e-mail ou por telefone. No prazo de 48 horas se continuarmos sem contato com o cliente, o pedido será cancelado. Ausência de um responsável para receber o pedido: em caso de ausência de um responsável no momento da entrega, a compra retornará para o centro de distribuição, realizaremos contato com cliente através do telefone ou por e-mail, se o contato não for possível, no prazo de 48 horas, o pedido será cancelado. Exceto o cliente tenha autorizado previamente, durante a finalização do pedido, que a compra seja entregue na portaria. Em qualquer caso de cancelamento em que já tiver sido efetuado o pagamento via cartão de crédito, o valor total do pedido será estornado, respeitando os devidos prazos. Para pagamentos em vale alimentação ou dinheiro, será concedido um crédito via vale-compra ou reembolso por transferência bancária. "
                        + "\n\n" + "6- Prazos de estornos" + "\n\n" + " O prazo para estorno pode variar de acordo com a operadora do cartão de crédito. Em caso de dúvidas, o cliente deve entrar em contato com o banco e consultar mais informações.", FontAttributes = FontAttributes.None });
                    break;
            }

            // Handed back to SetaVariavelGlobal, which stores this same object in Global.
            return fs;
        }

        /// <summary>
        /// Maps each custom text key to the label shown for this storefront, mostly renaming the
        /// cashback wording. The getter has no backing field, so every read builds and returns a
        /// new dictionary; a caller that keeps and edits the result does not affect later reads.
        /// </summary>
        static Dictionary<Enumeradores.TextosPersonalizados, string> Dicionario
        {
            get
            {
                // Dictionary.Add throws ArgumentException on a duplicate key, so each
                // TextosPersonalizados value may appear only once below. A repeated key would make
                // every read of this property, and with it SetaVariavelGlobal, throw.
                Dictionary<Enumeradores.TextosPersonalizados, string> DicionarioPersonalizado = new Dictionary<Enumeradores.TextosPersonalizados, string>();
                // The cashback term is replaced by a store-specific word. The entries that follow
                // repeat that word in their own literals and are not built from this entry, so
                // renaming the term means editing each of those strings by hand.
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.Cashback, "Multinho");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.FaleConosco_SaldoCashback, "Confira aqui seu saldo de multinhos.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.Intro1_Cadastro, "Troque seus multinhos por brindes.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.Intro2_Cadastro, "Compartilhe seus multinhos com seus amigos.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.Intro3_Cadastro, "Consulte o seu histórico de multinhos.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.FormatedString_Cadastro_Intro, "Ao fazer compras no CalveLio, você pode acumular multinhos que são trocados por brindes. Após a troca, você pode retirar seu brinde em uma de nossas lojas.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.FormatedString_TransferirGanhador_Mensagem, "Informe as multinhos que deseja enviar para:");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.TransferirGanhador_CashbackInvalido, "Quantidade de multinhos inválida!");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.TransferirGanhador_Sucesso, "Multinhos transferidas com sucesso!");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.TransferirGanhador_Falha, "Não foi possível enviar as multinhos!");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.TransferirGanhador_Autossuficiente, "Você não pode enviar multinhos para si mesmo!");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.MenuMeuCashback, "MEUS MULTINHOS");
                // The sign-up, newsletter and contact labels write the programme name into their
                // text directly rather than reading it from another entry.
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.CadastroInfo, "Preencha os campos abaixo para fazer parte do ValvaLia e aproveitar diversas vantagens.");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.LabelDesejoReceberNewsletter, "Gostaria de receber novidades ValvaLia?");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.FaleConoscoInfo, "Ainda não faz parte do ValvaLia?");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.EmailContatoTrocaDevolucao, "sac@mercadoexemplo.example");
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.TelefoneContatoTrocaDevolucao, "");
                // The trailing "\n\n" is part of the stored value, so wherever this text is shown
                // it is followed by a blank line.
                DicionarioPersonalizado.Add(Enumeradores.TextosPersonalizados.ContatoEnderecoCancelarPedido, "Para solicitar qualquer alteração ou cancelamento, entrar em contato com a loja através do seu WhatsApp." + "\n\n");

                // Only the keys added above are present. Looking up any other TextosPersonalizados
                // value with the indexer throws KeyNotFoundException, while TryGetValue returns
                // false.
                return DicionarioPersonalizado;
            }
        }
    }
}
