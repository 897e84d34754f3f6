/*
 * Turns source-language UI text into a display string. An external Language translation is tried
 * first. If that gives nothing different and the language is not Japanese, the text is looked up
 * in a built-in two-column table of source phrases and English renderings. Both the table and the
 * lookup key first have "\n" replaced by "<br>" so that line-break forms match. The overloads
 * translate first and then fill in one argument, so callers never pass the argument through the
 * lookup.
 */
using System;
using mySystem.io;
using mySystem.util;


namespace system {
	public class BririlinText {
		/// <summary>
		/// Set once the table's own "\n" sequences have been rewritten to "&lt;br&gt;". The rewrite
		/// changes the shared static table in place, so it must run only once and before any
		/// comparison.
		/// </summary>
		private static bool convertTranslateTable_ = false;

		/// <summary>
		/// Each row holds the source phrase in column 0 and its replacement in column 1. The
		/// strings carry inline markup such as &lt;br&gt;, &lt;co=...&gt;...&lt;/co&gt; and
		/// numbered markers like &lt;0&gt;. Keys that repeat, such as "信息", give the same result
		/// because the lookup stops at the first row that matches. A few rows have the same text in
		/// both columns, so for those keys the output equals the input.
		/// </summary>
		static String[][] TRANSLATE_TABLE = new String[][]{
				 new String[] {"画面变宽<br>并且支持<co=60,100,200>横回转</co>了<br>!"
						, "<po=c>The display area is now larger and can also be viewed in <co=3366ff>landscape mode</co>!" },
				 new String[] {"顺利解除了广告呢！", "You've successfully removed ads from the game!" },
				 new String[] {"并且，支持画面的回转了!!可以从菜单｢系统｣-｢设定变更｣切换横回转的ON/OFF。", "You can also rotate the display if your device supports it! Toggle this on or off via \"System\" > \"Options.\"" },
				 new String[] {"画面改变后以新气氛<br>继续经营吧!", "Maybe the new display will offer fresh perspectives on the game! Enjoy!" },
				 new String[] {"请允许通信确认信号后再起动。\n通信OFF的场合存在一部分机能无法利用的情况。", "Please ensure connections are enabled, check your signal, and restart the app. Some features may be inaccessible with connections disabled." },
				 new String[] {"信息", "Message" },
				 new String[] {"信息", "Message" },
				 new String[] {"通信中", "Transmitting" },
				 new String[] {"了解", "OK" },
				 new String[] {"欢迎", "Welcome!" },
				 new String[] {"卖光了", "Sold Out" },
				 new String[] {"呵呵呵呵。\n选哪个", "Heh heh. Which do you want?" },
				 new String[] {"通信失败了", "A communication error occurred." },
				 new String[] {"道具的购入", "Buy Items" },
				 new String[] {"阅读利用规约(必读)", "Read Terms of Use (Required)" },
				 new String[] {"同意规约移动向市场", "Accept terms and go to Google Play." },
				 new String[] {"购入后再开游戏获得", "Restart after purchase to claim items." },
				 new String[] {"去购买", "Proceed" },
				 new String[] {"同意规约去购买", "Accept terms and proceed" },
				 new String[] {"报告", "Alert" },
				 new String[] {"道具顺利\n送到了", "Your purchase is here!" },
				 new String[] {"进哪家店铺", "Select a Shop" },
				 new String[] {"南瓜商会", "Pumpkin Products" },
				 new String[] {"票券商店", "Ticket Shop" },
				 new String[] {"哦…<br>和本部的<co=60,100,200>通信</co>失败了。", "Oh, dear... We <co=60,100,200>can't seem to contact</co> corporate HQ." },
				 new String[] {"确认信号和通信的状态后<br>再一次来到店内…", "Come back to the shop after checking your signal and communications status." },
				 new String[] {"就能看到本来的应有的出色商品了哦。", "Our usual impressive selection of products should be available to you then." },
				 new String[] {"那么…<br>等待您的光临。", "We'll be waiting!" },
				 new String[] {"这里是贩卖世界性超稀有的<br>｢票券｣的商店哦。", "Here we sell tickets--premium items not easily found anywhere else in the world." },
				 new String[] {"因为价格不菲还请仔细思考后再购买呐。", "They're a bit pricey, so think carefully before buying, okay?" },
				 new String[] {"呵呵呵。", "Heh heh." },
				 new String[] {"呵呵呵<br>欢迎光临。", "Welcome!" },
				 new String[] {"啊啊，很遗憾<br>那个已经<co=60,100,200>卖光</co>了。<br>也请看看其他商品吧。", "Ah, unfortunately we're <co=60,100,200>sold out</co> of that, but please have a look at our other offerings." },
				 new String[] {"要超越票券最大值<0>枚。", "You can't exceed <0> tickets." },
				 new String[] {"哦，眼光真高呢。", "Ah, an excellent choice." },
				 new String[] {"这边是<co=60,100,200>用现实的金钱购买的</co>出色商品。", "This wonderful item can only be purchased with <co=60,100,200>actual, real-life money</co>." },
				 new String[] {"小孩子请在<co=60,100,200>监护人</co>确认后再进行购买。呵呵呵。", "Children must check with a <co=60,100,200>parent or guardian</co> before making purchases." },
				 new String[] {"今后店铺会一直存在的请随时光临吧。", "This shop will be open at all times now, so stop by anytime." },
				 new String[] {"呵呵呵<br>请再来哦。", "Come again!" },
				 new String[] {"<0>", "<0>" },
				 new String[] {"游戏 <0>时间<1>分", "Play time: <0> hr <1> min" },
				 new String[] {"尝试申请", "Friend Request" },
			new String[] {"将散落全国的用户<br>作为朋友最多可登录<0>人<br>。<br>根据朋友的合计游戏时间<br>在起动时会有<br>奖励。询问ID<br>申请朋友看看吧。","You can register up to five<br>friends. You'll earn bonuses<br>at game startup based on their<br>total play time. Ask friends for<br>their IDs to add them."},
				 new String[] {"昵称", "Nickname" },
				 new String[] {"昵称 ", "nickname" },
				 new String[] {"请输入昵称", "Enter a nickname."},
				 new String[] {"不能是空白", "Nickname cannot include spaces."},
				 new String[] {"存在无法利用的文字", "Contains one or more unusable characters."},
				 new String[] {"朋友的ID", "Friend's ID" },
				 new String[] {"朋友的ID ", "friend's ID" },
				 new String[] {"请输入朋友ID", "Enter your friend's ID."},
				 new String[] {"恭喜您!<br>新<co=60,100,200>朋友</co>登录，获得了奖励!", "Congratulations! You get a bonus for registering a new <co=60,100,200>friend</co>!"},
				 new String[] {"一起玩下去的话，今后也会不断获得奖励!", "If you both continue playing, you'll earn more bonuses in the future!"},
				 new String[] {"顺带一提<co=255,0,0>请不要删除软件</co>哦。削除后朋友会消失无法恢复的。", "By the way, <co=255,0,0>don't delete this app</co> or all of your friend data will be lost for good."},
				 new String[] {"游戏之前", "Getting Started" },
				 new String[] {"输入你的昵称吧", "Please enter your nickname."},
				 new String[] {"点击这里", "Tap here" },
				 new String[] {"※之后可以变更※", "It can be changed later."},
			new String[] {"OK","OK"},
				 new String[] {"输入新昵称吧", "Enter a new nickname." },
			new String[] {"<0>  <1>小时 <2>分","<0>  <1> hr <2> min"},
			new String[] {"上次起动时","Last Played"},
			new String[] {"累计","Total:"},
			new String[] {"<0>小时<1>分","<0> hr <1> min"},
			new String[] {"发来申请。","has sent a friend request."},
			new String[] {"他<0>件","<0> other(s)"},
			new String[] {"寻找朋友","Find a friend"},
			new String[] {"朋友帮助","Help"},
			new String[] {"告知ID","Share ID"},
			new String[] {"你的ID在这边(点击吧)","Your ID (tap to share)"},
			new String[] {"检索在这里","Search here"},
			new String[] {"在这里输入","Enter here"},
			new String[] {"检索","Search"},
			new String[] {"确认","Message" },
			new String[] {"承认需要花时间","Approval may take time."},
			new String[] {"进行申请","Request"},
			new String[] {"停止","Cancel"},
			new String[] {"申请了。","Friend request sent to"},
			new String[] {"请等待许可","Please wait for approval."},
			new String[] {"通知朋友吧","Message" },
			new String[] {"关闭","Close"},
			new String[] {"反映需要花时间","Updates may take time."},
			new String[] {"承认","Approve"},
			new String[] {"拒绝","Decline"},
			new String[] {"朋友的承认","Friend Added"},
			new String[] {"朋友增加","New Friend"},
			new String[] {"<co=0070FF><0></co><br>承认了。","<co=0070FF><0></co><br>added."},
			new String[] {"推进游戏后说不定有奖励","You may receive bonuses."},
			new String[] {"※对方不会收到通知※","The player will not be notified."},
			new String[] {"删除","Delete"},
			new String[] {"返回","Back"},
			new String[] {"要将<0>\n删除吗？","Delete<br><0>?"},
			new String[] {"关于朋友","About Friends"},
			new String[] {"朋友奖励(<0>每分)","Friend Bonus (every <0> min)"},
			new String[] {"从朋友那里取得 <co=254,233,1><0></co>小时<co=254,233,1><1></co>分 ","You got a friend bonus of <co=254,233,1><0></co> hr <co=254,233,1><1></co> min."},
			new String[] {"(最大)","(Max)"},
			new String[] {"收取","Claim"},
			new String[] {"下次再说","Next Time"},
			new String[] {"朋友奖励GET","Friend Bonus"},
			new String[] {"<co=0070FF>票券<0>枚</co><br>获得了。","You got<br><co=0070FF><0> tickets</co>."},
			new String[] {"朋友奖励","Friend Bonus"},
			new String[] {"朋友<co=254,233,1><0>人</co>增加了!","New friends: <co=254,233,1><0></co>"},
			new String[] {"<co=0,128,255><0></co><br>成为了朋友!","You've added<br><co=0,128,255><0></co>!"},
			new String[] {"无法通信。|请确认设定|过段时间进行挑战。&朋友は<friend_max>人可登录","Transmission failed. Check your settings and try again later."},
			new String[] {"支持专用\n请输入店铺编号", "请输入店铺编号"},
			new String[] {"店铺编号", "店铺编号"},
			new String[] {"接收记录数据", "接收记录数据"},
			new String[] {"支持专用\n请输入询问编号", "支持专用\n请输入询问编号"},
			new String[] {"询问编号", "询问编号"},
			new String[] {"推荐软件情报", "Recommended Apps"},
			new String[] {"前往标题画面", "Go to Title Screen"},
			new String[] {"跟朋友介绍这个软件", "Invite your friends!"},
			new String[] {"0P无法登录。", "You can't register 0 points."},
			new String[] {"<0>无法登录。", "You can't register <0>."},
			new String[] {"ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います", "ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"},			
		};

		/// <summary>
		/// The result of Language.translateText wins whenever it differs in content from the input.
		/// C# string != compares values, so a translator that returns an equal string falls through
		/// to the checks below.
		/// </summary>
		public static String LT(String text) {
			String translated = Language.translateText(text);
			if (translated != text)
				return translated;
			// For Japanese the original text is returned unchanged and the table is never touched.
			if (Language.japanese())
				return text;
			// The table is normalized lazily on the first non-Japanese lookup. After that the flag
			// skips this loop on every later call.
			if (!convertTranslateTable_) {
				for (int i = 0; i < TRANSLATE_TABLE.Length; ++i) {
					for (int j = 0; j < TRANSLATE_TABLE [i].Length; ++j) {
						TRANSLATE_TABLE [i] [j] = StringUtil.replace (TRANSLATE_TABLE [i] [j], "\n", "<br>");
					}
				}
				convertTranslateTable_ = true;
			}
			// The key is normalized the same way as the table, so "呵呵呵呵。\n选哪个" and "呵呵呵呵。<br>选哪个"
			// both match the row whose stored key became the <br> form.
			String key = StringUtil.replace (text, "\n", "<br>");
			// Fixed at 1, so a match always returns the second column, and a row with fewer than
			// two entries can never match.
			int columns = 1;
			// Linear search in table order, with Equals as an exact ordinal match on the
			// normalized key. No trimming is done, so "昵称" and "昵称 " are separate rows with
			// different results.
			for (int i = 0; i < TRANSLATE_TABLE.Length; ++i) {
				if (columns < TRANSLATE_TABLE [i].Length && TRANSLATE_TABLE [i] [0].Equals (key))
					return TRANSLATE_TABLE [i] [columns];
			}
			// Text that is not found is returned exactly as given, without the "\n" to "<br>"
			// change made to the key.
			return text;
		}

		/// <summary>
		/// StringUtil.replace runs on the translated string, so the text it inserts is never looked
		/// up in the table.
		/// </summary>
		public static String LT(String text, String arg) {
			return StringUtil.replace (LT (text), arg);
		}

		/// <summary>
		/// The integer is turned into text with ToString and then handled like the string overload.
		/// An argument of 5, for example, is inserted as "5".
		/// </summary>
		public static String LT(String text, int arg) {
			return StringUtil.replace (LT (text), arg.ToString ());
		}
	}
}
