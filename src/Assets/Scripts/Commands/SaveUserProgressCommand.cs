/*
 * Takes a finished level's result, compares it with the player's stored best score and updates the
 * in-memory player and level models. It then sends the result to a remote user service and, on
 * success, requests the current lives state. Execute resolves the stored high score and, on a new
 * best, recomputes the total score, total stars and any treasure reward. It then builds an AMF
 * array and sends the save call. OnSuccess applies the server's level-advance flag and gold, then
 * sends the lives request. That request's success handler sets lives and the refill deadline and
 * raises OnResponse with null. A failure of either request shows the connection-problem panel
 * instead.
 */
using UnityEngine;
using Amf;

public class SaveUserProgressCommand  {
	public delegate void SendEvent(GameEventArgs  gea);
	public event SendEvent OnResponse;
	
	/// <summary>
	/// Set by the caller before Execute; it only decides whether the wc_to_save entries go into the
	/// payload.
	/// </summary>
	[HideInInspector]
	public bool levelSuccess = false;
	/// <summary>
	/// Field initializers run at construction, so level and score are read when the command is
	/// created, not when Execute runs. The level key is zero-based: level number 5 stores its
	/// hi_scores and stars under key 4.
	/// </summary>
	private int current_level = LevelModel.Instance.level.number -1 ;
	private int current_score = LevelModel.Instance.score;
	private int highscore;
	private RemoteManager _remote_manager;
	
	public SaveUserProgressCommand(){
	
	}
	
	public void Execute(RemoteManager remote_manager){
		this._remote_manager = remote_manager;
		
		// A level with no entry gets one of 0 inserted, so any positive score counts as a new best
		// and the indexer writes below replace an existing key.
		if (PlayerModel.Instance.player.hi_scores.ContainsKey(current_level)) {
			highscore = PlayerModel.Instance.player.hi_scores[current_level];
		}
		else {
			highscore = 0;
			PlayerModel.Instance.player.hi_scores.Add(current_level, highscore);
		}
			
		
		// Only a strictly greater score counts; a tie with the stored best changes no totals, but
		// the save request below is still sent.
		if (current_score > highscore){
			FacebookController.Instance.DoHighscoreCall(current_score);
			
			LevelModel.Instance.is_new_highscore = true;
			PlayerModel.Instance.player.hi_scores[current_level] = current_score;
			
			PlayerModel.Instance.player.stars[current_level] = LevelModel.Instance.stars;

			// overall score calculation
			int overall_score = 0;
			// Sums hi_scores for keys 0 to Count-1 only; with entries for levels 0, 1 and 5 (Count
			// 3), level 5 is not added.
			for (int i = 0; i < PlayerModel.Instance.player.hi_scores.Count; i++) {
				if (PlayerModel.Instance.player.hi_scores.ContainsKey(i)) {
					overall_score = overall_score + PlayerModel.Instance.player.hi_scores[i];
				}
			}
			int stars_before_counted = PlayerModel.Instance.player.overall_stars;
			
			// overall stars counted
			int stars_counted = 0;
			// This loop is bounded by the number of hi_scores entries, not of stars entries.
			for (int j = 0; j < PlayerModel.Instance.player.hi_scores.Count; j++) {
				if (PlayerModel.Instance.player.stars.ContainsKey(j)) {
					stars_counted = stars_counted + PlayerModel.Instance.player.stars[j];
				}
			}
			
			PlayerModel.Instance.player.overall_stars = stars_counted;
			
			// Treasures are checked only when the star total grew.
			if (stars_counted > stars_before_counted) {
				// run throw treasures
				for (int o = 0; o < AppConfig.Instance.TREASURES.Count; o++) {
					TreasureVO treasure = AppConfig.Instance.TREASURES[o];
					
					// Only treasures with an id at or above the player's treasure count are
					// considered. The break after an award means at most one treasure is granted
					// per save.
					if (treasure.id >= PlayerModel.Instance.player.treasures) {
						// A treasure is won when the new total hits its threshold exactly or jumps
						// past it: before 8, after 12, threshold 10 gives 8 < 10 and 12 > 10, so
						// it is won.
						if (stars_counted == treasure.stars || (stars_before_counted < treasure.stars && stars_counted > treasure.stars)) {
							PlayerModel.Instance.player.coins_difference += treasure.coins;
							PlayerModel.Instance.player.cash_difference += treasure.cash;
							LevelModel.Instance.is_treasure_won = true;
							PlayerModel.Instance.player.treasures++;
							PlayerModel.Instance.player.treasures_added++;
							break;
						}
					}
				}
			}
			
			PlayerModel.Instance.player.overall_score = overall_score;
			
			
		}
		
		// The server reads this array by position: level, score, stars, coin and cash differences,
		// treasures added, then the searched-cards array.
		Amf3Array data =  new Amf3Array();
		data.DenseArray.Add(PlayerModel.Instance.player.current_level);
		data.DenseArray.Add(LevelModel.Instance.score);
		data.DenseArray.Add(LevelModel.Instance.stars);
		
		// treasures
		data.DenseArray.Add(PlayerModel.Instance.player.coins_difference);
		data.DenseArray.Add(PlayerModel.Instance.player.cash_difference);
		data.DenseArray.Add(PlayerModel.Instance.player.treasures_added);
		
		// searched_cards
		Amf3Array wc =  new Amf3Array();
		
		if (levelSuccess) {
			for (int i = 0; i < LevelModel.Instance.wc_to_save.Count;i++ ) {
				// Each card value to save becomes a key with value 1.
				wc.AssociativeArray.Add(LevelModel.Instance.wc_to_save[i],1);
			}
		}
		
		data.DenseArray.Add(wc);
		
		AMFRequest amfReq = new AMFRequest(AppConfig.Instance.USER_SERVICE,AppConfig.Instance.SAVE_USER_DATA_METHOD,data);
		amfReq.successHandler += new OnResponseDelegate(this.OnSuccess);
		amfReq.failHandler += new OnResponseDelegate(this.OnFail);
		_remote_manager.Call(amfReq);
		
		// The reward differences are zeroed right after the call is dispatched, so they are sent
		// once; this happens whether or not the request later succeeds.
		PlayerModel.Instance.player.coins_difference = 0;
		PlayerModel.Instance.player.cash_difference = 0;
		PlayerModel.Instance.player.treasures_added = 0;
	}
	
	private void OnSuccess(System.Object data){
		// max_level is raised to at least 1 before the response is read.
		if (PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if (data != null) {
			System.Object dataContent 	= ((AMFResponse)data).body.Content;
			bool hasAdvancedLevel = (bool)Resolver.Resolve(dataContent, "hasAdvancedLevel");


			// goldWon goes through ToString and int.Parse, so any numeric boxed type the response
			// carries is accepted.
			int goldWon = int.Parse(Resolver.Resolve(dataContent, "goldWon").ToString());

			if (hasAdvancedLevel) {
				// Advancing a level also moves current_level to the new max_level.
				PlayerModel.Instance.player.max_level++;
				PlayerModel.Instance.player.current_level =  PlayerModel.Instance.player.max_level;
				LevelModel.Instance.has_advanced_level = true;
			}
			PlayerModel.Instance.player.coins += goldWon;
			LevelModel.Instance.gold_won = goldWon;
		}
		// The lives request is sent even when the save response is null.
		Amf3Array data_ =  new Amf3Array();
		AMFRequest amfReq = new AMFRequest(AppConfig.Instance.LIVE_SERVICE,AppConfig.Instance.GET_LIVES_METHOD,data_);
		amfReq.successHandler += new OnResponseDelegate(this.OnGetLivesSuccess);
		amfReq.failHandler+= new OnResponseDelegate(this.OnFail);
		_remote_manager.Call(amfReq);	
		
			
	}
	
	private void OnGetLivesSuccess(System.Object data){

		if (data != null) {
			System.Object dataContent 	= ((AMFResponse)data).body.Content;
			
			// The integer part of lives is the count of full lives; the fractional part is
			// progress toward the next one.
			double lives = System.Math.Floor((double)Resolver.Resolve(dataContent, "lives"));
			
			PlayerModel.Instance.player.lives = (int)lives;
			PlayerModel.Instance.player.life_slots = (int)Resolver.Resolve(dataContent, "lifeSlots");


			if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
				// Worked example with a refill time of 600: lives 2.25 gives 0.25*600 = 150
				// elapsed, 450 remaining, so the deadline becomes current_time + 450.
				double timeToRefill = ((double)Resolver.Resolve(dataContent, "lives") - (int)lives)*AppConfig.Instance.LIFE_REFILL_TIME;

				timeToRefill = AppConfig.Instance.LIFE_REFILL_TIME - timeToRefill;
				timeToRefill = System.Math.Round(timeToRefill); 
				
				timeToRefill = ChronoModel.Instance.current_time + timeToRefill;
				ChronoModel.Instance.life_refill_time = (int)timeToRefill;
			}
			else {
				// With all slots full, 0 marks that no refill is pending.
				ChronoModel.Instance.life_refill_time = 0;
			}
		}
		if (OnResponse != null) {
			// Listeners are notified only after the lives request succeeds, and they receive null.
			OnResponse.Invoke(null);
		}
	}
	private void OnFail(System.Object data){
		// Shared failure handler for both the save and the lives requests.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	
}
